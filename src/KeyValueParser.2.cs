/*
 * Turns text into key/value pairs by running the shared keyPattern regex over it and yielding one
 * pair per match, read from two named groups.
 */
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;

public static partial class KeyValueParser
{
    public static IEnumerable<KeyValuePair<string, string>> Parse(string text)
    {
        // Since the method is an iterator, this null check runs only when enumeration begins, not
        // at the call.
        if (text == null)
        {
            throw new ArgumentException(StringTable.bti(-2033478015));
        }

        MatchCollection matches = keyPattern.Matches(text);
        for (int index = 0; index < matches.Count; index++)
        {
            Match match = matches[index];
            // A named group that did not take part in the match gives an empty string here.
            yield return new KeyValuePair<string, string>(match.Groups[StringTable.bti(-2033477893)].Value, match.Groups[StringTable.bti(-2033478252)].Value);
        }
    }
}
