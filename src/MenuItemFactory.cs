/*
 * Builds a WPF menu item with a header and enabled state, attaching the click handler, data
 * context and style only when they are given; a null style falls back to a theme style looked up
 * by key.
 */
using System.Windows;
using System.Windows.Controls;

internal sealed class MenuItemFactory
{
  public static MenuItem CreateMenuItem(object header, RoutedEventHandler clickHandler, object dataContext, Style style, bool isEnabled)
  {
    MenuItem menuItem = new MenuItem() { Header = header, IsEnabled = isEnabled };
    if (clickHandler != null)
    {
      menuItem.Click += clickHandler;
    }
    if (dataContext != null)
    {
      menuItem.DataContext = dataContext;
    }
    if (style != null)
    {
      menuItem.Style = style;
    }
    else
    {
      menuItem.Style = ThemeHelper.FindStyle("DEFAULT_MENU_ITEM_STYLE_KEY");
    }
    return menuItem;
  }
}
