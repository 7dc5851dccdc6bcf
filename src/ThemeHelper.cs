/*
 * Maps reading themes to and from strings and looks up application-wide WPF styles. ThemeToKey
 * turns a theme into a key from StringTable. ParseTheme reads back a localized theme name, and
 * ParseThemeName reads back a raw enum member name. Both fall back to normal on null or on any
 * text they do not match.
 */
using System.Windows;
using App.Ui;

        internal sealed class ThemeHelper
        {
                public static Style FindStyle(object key)
                {
                        // FindResource throws when the key is in no resource dictionary, and the
                        // cast throws if the resource is not a Style; it needs a running
                        // Application.
                        return (Style)Application.Current.FindResource(key);
                }

                public static string ThemeToKey(ReadingTheme theme)
                {
                        switch (theme)
                        {
                                case ReadingTheme.normal:
                                        return StringTable.Get(-2033509426);
                                case ReadingTheme.sepia:
                                        return StringTable.Get(-2033511364);
                                case ReadingTheme.night:
                                        return StringTable.Get(-2033511374);
                                // night and dark pass the same number, so both map to the same
                                // key.
                                case ReadingTheme.dark:
                                        return StringTable.Get(-2033511374);
                                // Any value outside the four named members gets the same key as
                                // normal.
                                default:
                                        return StringTable.Get(-2033509426);
                        }
                }

                public static ReadingTheme ParseTheme(string hashedStr)
                {
                        if (hashedStr == null)
                        {
                                return ReadingTheme.normal;
                        }

                        // Equals compares ordinally and case-sensitively against the localized
                        // member name, so input must match the current localization exactly;
                        // normal is never tested and is reached only by falling through.
                        if (hashedStr.Equals(StringExtensions.Localize(nameof(ReadingTheme.sepia))))
                        {
                                return ReadingTheme.sepia;
                        }

                        if (hashedStr.Equals(StringExtensions.Localize(nameof(ReadingTheme.night))))
                        {
                                return ReadingTheme.night;
                        }

                        if (hashedStr.Equals(StringExtensions.Localize(nameof(ReadingTheme.dark))))
                        {
                                return ReadingTheme.dark;
                        }

                        return ReadingTheme.normal;
                }

                public static ReadingTheme ParseThemeName(string str)
                {
                        if (str == null)
                        {
                                return ReadingTheme.normal;
                        }

                        // Matches the raw enum member name, e.g. "sepia" returns sepia but "Sepia"
                        // falls through to normal.
                        if (str.Equals(nameof(ReadingTheme.sepia)))
                        {
                                return ReadingTheme.sepia;
                        }

                        if (str.Equals(nameof(ReadingTheme.night)))
                        {
                                return ReadingTheme.night;
                        }

                        if (str.Equals(nameof(ReadingTheme.dark)))
                        {
                                return ReadingTheme.dark;
                        }

                        return ReadingTheme.normal;
                }
        }
