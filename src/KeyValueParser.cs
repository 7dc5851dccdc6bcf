using System.Text.RegularExpressions;

/// <summary>
/// The pattern matches from the first ? , | or # to the end of the string.
/// </summary>
public static class KeyValueParser
{
    private static readonly Regex keyPattern = new Regex(@"([\?|#].*)$");
}
