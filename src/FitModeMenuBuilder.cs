using System.Windows;
using System.Windows.Controls;
using App.Ui;

/// <summary>
/// The PDF reader's fit menu: one item a fit mode, headed by the mode's localized name, as
/// ThemeMenuBuilder builds the theme menu.
/// </summary>
internal static class FitModeMenuBuilder
{
    public static void ShowFitMenu(ContextMenu contextMenu, Button sender, FitMode current, RoutedEventHandler callback)
    {
        contextMenu.Style = Application.Current.FindResource("customContextMenu") as Style;
        contextMenu.Items.Clear();
        Style menuStyle = Application.Current.FindResource("customMenuItem") as Style;
        foreach (FitMode mode in new[] { FitMode.fit_auto, FitMode.fit_width, FitMode.fit_height })
        {
            MenuItem item = new MenuItem { Header = mode.ToString().Localize(), Style = menuStyle };
            item.Click += callback;
            AppHelpers.SetMenuIcon(item, current.ToString().Localize());
            contextMenu.Items.Add(item);
        }
        contextMenu.PlacementTarget = sender;
        contextMenu.IsOpen = true;
    }
}

/// <summary>
/// Reads a fit mode back from a fit menu header, or from the user's stored setting.
/// </summary>
internal static class HeaderParser
{
    public static FitMode ParseFitMode(string header)
    {
        foreach (FitMode mode in new[] { FitMode.fit_width, FitMode.fit_height })
        {
            if (header == mode.ToString().Localize())
                return mode;
        }
        return FitMode.fit_auto;
    }

    public static FitMode ParseFitMode(int setting)
    {
        return setting == (int)FitMode.fit_width || setting == (int)FitMode.fit_height ? (FitMode)setting : FitMode.fit_auto;
    }
}
