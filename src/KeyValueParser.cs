/*
 * Holds one shared pattern that captures the tail of the text from a '?', '#' or '|' onward.
 */
using System.Text.RegularExpressions;

public static partial class KeyValueParser
{
    private static readonly Regex keyPattern = new Regex(@"([\?|#].*)$");
}
