/*
 * Rebuilds a context menu in place and opens it at a button. It applies a style and clears the old
 * items, then adds a disabled localized header, a separator, and one item per icon key, all
 * sharing one click handler.
 */
using System;
using System.Windows.Controls;
using System.Windows;
using System.Collections.Generic;

internal sealed class ContextMenuBuilder
{
    public static void BuildMenu(ContextMenu concreteImplementation, Button button, RoutedEventHandler click_operation)
    {
        concreteImplementation.Style = (Style)Application.Current.FindResource("ContextMenuStyle"); ;
        // Clearing first stops repeated calls on the same ContextMenu from adding duplicate items.
        concreteImplementation.Items.Clear();

        var headerMenuItemStyle = (Style)Application.Current.FindResource("MenuItemHeaderStyle"); ;

        var menuHeader = new MenuItem();
        menuHeader.Header = "lang_id".Localize();
        menuHeader.IsEnabled = false;
        var separator = new Separator();

        concreteImplementation.Items.Add(menuHeader);
        concreteImplementation.Items.Add(separator);

        List<string> listIcon = new List<string>();
        listIcon.Add("edit");
        listIcon.Add("trash");

        foreach (var key in listIcon)
        {
            var menuItem = new MenuItem();

            // The raw key is both the header text and the icon file name; for example, edit loads
            // /Assets/Icon/edit.png.
            menuItem.Header = key;

            menuItem.Icon = new Image
            {
                Width = 15,
                Height = 15,
                Source = new System.Windows.Media.Imaging.BitmapImage(new Uri("/Assets/Icon/" + key + ".png", UriKind.Relative)),
            };

            menuItem.Click += click_operation;
            menuItem.Style = headerMenuItemStyle;
            concreteImplementation.Items.Add(menuItem);
        }

        // The placement target is set before IsOpen, so the menu opens positioned at the button.
        concreteImplementation.PlacementTarget = button;
        concreteImplementation.IsOpen = true;
    }
}
