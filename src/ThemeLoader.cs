/*
 * Adds XAML resource dictionaries from fixed relative paths to the application's merged
 * dictionaries. The two single loaders append to whatever is already merged. LoadAllThemes clears
 * the collection first, then adds twelve in a fixed order.
 */
using System;
using System.Windows;

public sealed class ThemeLoader
{
    public static void LoadDefaultTheme()
    {
        AddDictionary("Themes/Default.xaml");
    }

    public static void LoadAlternateTheme()
    {
        AddDictionary("Themes/Alternate.xaml");
    }

    public static void LoadAllThemes()
    {
        // Clearing first keeps dictionaries from stacking up. Among merged dictionaries a later
        // one wins on duplicate keys, so Theme12 takes precedence.
        Application.Current.Resources.MergedDictionaries.Clear();
        AddDictionary("Themes/Alternate.xaml");
        AddDictionary("Themes/Theme02.xaml");
        AddDictionary("Themes/Theme03.xaml");
        AddDictionary("Themes/Theme04.xaml");
        AddDictionary("Themes/Theme05.xaml");
        AddDictionary("Themes/Theme06.xaml");
        AddDictionary("Themes/Theme07.xaml");
        AddDictionary("Themes/Theme08.xaml");
        AddDictionary("Themes/Theme09.xaml");
        AddDictionary("Themes/Theme10.xaml");
        AddDictionary("Themes/Theme11.xaml");
        AddDictionary("Themes/Theme12.xaml");
    }

    private static void AddDictionary(string source)
    {
        Application.Current.Resources.MergedDictionaries.Add(new ResourceDictionary
        {
            Source = new Uri(source, UriKind.RelativeOrAbsolute)
        });
    }
}
