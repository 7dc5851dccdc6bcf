/*
 * Rewrites book markup held as strings, and loads stored files as Base64. Each rewrite helper
 * takes the markup and returns a new string built with Replace or Insert, so calls can be chained,
 * and none of them keeps state between calls. Search patterns, anchors and inserted text all come
 * from StringTable lookups. Tag parsing goes through Regex, XmlTextParser and XDocument, and
 * progress and failures are logged through AppHelpers.LogMessage. Image elements are rewritten
 * only when the path they name resolves to a file that exists on disk.
 */
using System;
using System.Data;
using System.Data.SQLite;
using System.IO;
using System.IO.IsolatedStorage;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Xml.Linq;

/// <summary>
/// A stateless holder of static helpers with no fields, so the methods can be called in any order.
/// </summary>
internal sealed class ContentRewriter
{

    /// <summary>
    /// Applies one StringTable substitution to the name, then opens the file read-only in the
    /// user's isolated store for the application. It reads the stream into a buffer sized to the
    /// stream length and returns that buffer as Base64. A missing file throws from the stream
    /// constructor, before the try block, so the finally only disposes a stream that was actually
    /// opened.
    /// </summary>
    public static string LoadStoredFileBase64(string fileName)
    {
        fileName = fileName.Replace(StringTable.Get(-2033477730), StringTable.Get(-2033477744));
        IsolatedStorageFile store = IsolatedStorageFile.GetUserStoreForApplication();
        IsolatedStorageFileStream stream = new IsolatedStorageFileStream(fileName, FileMode.Open, FileAccess.Read, store);
        try
        {
            byte[] buffer = new byte[stream.Length];
            stream.Read(buffer, 0, buffer.Length);
            stream.Flush();
            return Convert.ToBase64String(buffer);
        }
        finally
        {
            stream.Dispose();
        }
    }
    /// <summary>
    /// Removes the text of every regex match and logs each one. Replace runs over the whole result,
    /// so the same text is also removed wherever it appears outside a match.
    /// </summary>
    public static string StripMatchedTokens(string html)
    {
        string result = html;
        foreach (object matchObject in Regex.Matches(html, StringTable.Get(-2033477752)))
        {
            string token = matchObject.ToString();
            AppHelpers.LogMessage(StringTable.Get(-2033477642) + token);
            result = result.Replace(token, string.Empty);
        }
        return result;
    }

    /// <summary>
    /// For each match, the tag content is found in the lowercased token and its position is located
    /// there. The span at that position is then cut from the original-case token, so the string
    /// being replaced keeps its real casing. Every occurrence of that span is replaced with the
    /// same StringTable value that LoadStoredFileBase64 substitutes into file names.
    /// </summary>
    public static string ReplaceLinkTargets(string html)
    {
        string result = html;
        foreach (object matchObject in Regex.Matches(html, StringTable.Get(-2033477658)))
        {
            string token = matchObject.ToString();
            string content = XmlTextParser.FindTagContent(token.ToLower(), StringTable.Get(-2033479628));
            int start = token.ToLower().IndexOf(content);
            int length = content.Length;
            string target = token.Substring(start, length);
            result = result.Replace(target, StringTable.Get(-2033477744));
        }
        return result;
    }

    /// <summary>
    /// A scale of zero returns the markup unchanged. Otherwise, each match that contains both
    /// delimiters has the number between the first opening delimiter and the first closing one
    /// parsed with double.Parse, using the current culture. For example, with scale 80 and a value
    /// of 50, the scaled value is 80 * 50 / 100 = 40. A parse failure is logged, and that match is
    /// left as it was.
    /// </summary>
    public static string ScalePercentages(string html, double scale)
    {
        if (scale == 0)
        {
            return html;
        }
        string result = html;
        foreach (object matchObject in Regex.Matches(html, StringTable.Get(-2033479638)))
        {
            string token = matchObject.ToString();
            if (token.Contains(StringTable.Get(-2033479558)) && token.Contains(StringTable.Get(-2033479566)))
            {
                int start = token.IndexOf(StringTable.Get(-2033479566));
                int end = token.IndexOf(StringTable.Get(-2033479558));
                string number = token.Substring(start + 1, end - 1 - start);
                try
                {
                    double value = double.Parse(number);
                    AppHelpers.LogMessage(StringTable.Get(-2033479574) + value.ToString());
                    string replacement = StringTable.Get(-2033479492) + (scale * value / 100.0).ToString() + StringTable.Get(-2033479511);
                    AppHelpers.LogMessage(StringTable.Get(-2033479517) + token + StringTable.Get(-2033479542) + replacement + StringTable.Get(-2033477236));
                    result = result.Replace(token, replacement);
                }
                catch (Exception exception)
                {
                    AppHelpers.LogMessage(StringTable.Get(-2033479517) + number + StringTable.Get(-2033479431) + exception.Message);
                }
            }
        }
        return result;
    }

    /// <summary>
    /// Creates the frame with DelayCreation and no caching, then reads its pixel width and height.
    /// The image path is appended to the local root path with a separator. Any failure is logged
    /// and sets both outputs to 0, so callers see 0 by 0 rather than an exception.
    /// </summary>
    public static void GetImageSize(string imagePath, out int width, out int height)
    {
        try
        {
            var myBitmapDecoder = System.Windows.Media.Imaging.BitmapFrame.Create(new Uri(AppPaths.GetLocalRootPath() + StringTable.Get(-2033479443) + imagePath), System.Windows.Media.Imaging.BitmapCreateOptions.DelayCreation, System.Windows.Media.Imaging.BitmapCacheOption.None);
            width = myBitmapDecoder.PixelWidth;
            height = myBitmapDecoder.PixelHeight;
        }
        catch (Exception exception)
        {
            AppHelpers.LogMessage(StringTable.Get(-2033479451) + exception.Message);
            height = 0;
            width = 0;
        }
    }

    /// <summary>
    /// Keeps the text up to 7 characters past the start of the last marker. For example, if the
    /// marker last starts at index 100, the first 107 characters are kept. If the marker is absent,
    /// LastIndexOf returns -1 and only the first 6 characters remain; input shorter than that makes
    /// Substring throw.
    /// </summary>
    public static string TrimAfterLastMarker(string html)
    {
        return html.Substring(0, html.LastIndexOf(StringTable.Get(-2033479488)) + 7);
    }

    /// <summary>
    /// For each filtered match, the method takes the tag content and extracts the text between the
    /// first and last occurrence of one delimiter, falling back to a second delimiter only when the
    /// first is absent. The length formula reduces to last minus first minus 1. For example, with
    /// the delimiter at index 1 and at index 5, the start is 2 and the length is 3. A length of 0
    /// or less leaves value null, and the content is then not replaced.
    /// </summary>
    public static string ExpandDelimitedValues(string html, string bookLocation)
    {

        string content, value;
        string result = html;
        int singleStart, singleLength, doubleStart, doubleLength;
        string[] filters = new string[] { StringTable.Get(-2033479370) };
        foreach (string match in XmlTextParser.ExtractFilteredMatches(html, StringTable.Get(-2033479381), filters))
        {
            content = XmlTextParser.FindTagContent(match, StringTable.Get(-2033479370));
            value = null;
            if (content.Contains(StringTable.Get(-2033479389)))
            {
                singleStart = content.IndexOf(StringTable.Get(-2033479389)) + 1;
                singleLength = content.LastIndexOf(StringTable.Get(-2033479389)) - 1 - singleStart + 1;
                if (singleLength > 0)
                    value = content.Substring(singleStart, singleLength);
            }
            else if (content.Contains(StringTable.Get(-2033477236)))
            {
                doubleStart = content.IndexOf(StringTable.Get(-2033477236)) + 1;
                doubleLength = content.LastIndexOf(StringTable.Get(-2033477236)) - 1 - doubleStart + 1;
                if (doubleLength > 0)
                    value = content.Substring(doubleStart, doubleLength);
            }
            if (value != null)
            {
                string replacement = StringTable.Get(-2033479397) + value + StringTable.Get(-2033479312);
                // Replaces every occurrence of the content in the whole result, not only the
                // occurrence inside this match.
                result = result.Replace(content, replacement);
            }
        }
        return result;
    }
    /// <summary>
    /// Inserts markup carrying the offset just before the first occurrence of each of two anchors.
    /// The second IndexOf runs on the already updated result, so the first insertion cannot shift
    /// it to a wrong position.
    /// </summary>
    public static string InsertOffsetMarkers(string html, int offset)
    {
        string result = html;

        if (result.Contains(StringTable.Get(-2033479318)))
        {
            string headMarkup = StringTable.Get(-2033479336) + offset.ToString() + StringTable.Get(-2033479254);
            result = result.Insert(result.IndexOf(StringTable.Get(-2033479318)), headMarkup);
        }

        if (result.Contains(StringTable.Get(-2033479279)))
        {
            string bodyMarkup = StringTable.Get(-2033479291) + offset.ToString() + StringTable.Get(-2033479254);
            result = result.Insert(result.IndexOf(StringTable.Get(-2033479279)), bodyMarkup);
        }
        return result;
    }

    /// <summary>
    /// Replaces every occurrence of the same anchor that InsertOffsetMarkers uses. The size is
    /// scaled with integer arithmetic, so 250 gives 1750 / 100 = 17 and the fraction is dropped.
    /// </summary>
    public static string ReplaceScaledValue(string html, int size)
    {
        string result = html;
        if (result.Contains(StringTable.Get(-2033479279)))
        {
            int scaled = size * 7 / 100;
            string replacement = StringTable.Get(-2033479212) + scaled.ToString() + StringTable.Get(-2033479112);
            result = result.Replace(StringTable.Get(-2033479279), replacement);
        }
        return result;
    }

    /// <summary>
    /// Inserts a fixed marker before the first occurrence of the anchor that InsertGeneratedMarkup
    /// also uses; without that anchor, the markup is returned as it was.
    /// </summary>
    public static string InsertLeadingMarker(string html)
    {
        string result = html;
        if (result.Contains(StringTable.Get(-2033479124)))
        {
            string marker = StringTable.Get(-2033479134);
            result = result.Insert(result.IndexOf(StringTable.Get(-2033479124)), marker);
        }
        return result;
    }

    /// <summary>
    /// Builds the document markup only when the anchor is present, then inserts it before the
    /// anchor's first occurrence.
    /// </summary>
    public static string InsertGeneratedMarkup(string originalDoc, string backgroundImage, int fontSize, double highlightPercentage)
    {
        string result = originalDoc;
        if (result.Contains(StringTable.Get(-2033479124)))
        {
            string markup = BuildHtmlDocument(backgroundImage, fontSize, highlightPercentage);
            result = result.Insert(result.IndexOf(StringTable.Get(-2033479124)), markup);
        }
        return result;
    }

    /// <summary>
    /// Concatenates fixed table pieces in a set order. The background image is spliced in at two
    /// points, and the highlight percentage is appended at the end through ToString, which uses the
    /// current culture. The closing segment is identical to the one BuildHtmlFragment uses.
    /// </summary>
    public static string BuildHtmlDocument(string backgroundImage, int fontSize, double highlightPercentage)
    {
        string html = StringTable.Get(-2033479016);

        html += StringTable.Get(-2033478948);

        html += StringTable.Get(-2033480660);
        html += StringTable.Get(-2033480617);
        html += StringTable.Get(-2033480354);

        html = html + StringTable.Get(-2033480164) + backgroundImage + StringTable.Get(-2033480122);
        html += StringTable.Get(-2033480038);
        html += StringTable.Get(-2033479700);
        html += StringTable.Get(-2033481718);
        html += StringTable.Get(-2033481565);
        html += StringTable.Get(-2033481328);
        html += StringTable.Get(-2033481150);
        html += StringTable.Get(-2033480729);
        html = html + StringTable.Get(-2033482542) + backgroundImage + StringTable.Get(-2033482243);
        html += StringTable.Get(-2033482287);
        html += StringTable.Get(-2033482051);
        html += StringTable.Get(-2033481955);
        html += StringTable.Get(-2033481829);
        html = html + StringTable.Get(-2033481845) + string.Empty + StringTable.Get(-2033481750) + highlightPercentage.ToString() + StringTable.Get(-2033481779);
        return html;
    }
    /// <summary>
    /// Adds one fixed opening piece to the same closing segment as BuildHtmlDocument.
    /// </summary>
    public static string BuildHtmlFragment(string backgroundImage, int fontSize, double highlightPercentage)
    {
        string html = StringTable.Get(-2033483668);
        html = html + StringTable.Get(-2033481845) + string.Empty + StringTable.Get(-2033481750) + highlightPercentage.ToString() + StringTable.Get(-2033481779);
        return html;
    }

    /// <summary>
    /// Places the text twice, between three fixed pieces.
    /// </summary>
    public static string WrapInTag(string text)
    {
        return StringTable.Get(-2033483611) + text + StringTable.Get(-2033483634) + text + StringTable.Get(-2033483540);
    }
    /// <summary>
    /// Remaps characters whose codes fall in certain windows down by a fixed offset. The loop
    /// starts at index 1, so the first character is never changed, and an empty or one-character
    /// string comes back as it is.
    /// </summary>
    public static string DecodeCharacterMap(string text)
    {
        Encoding.UTF8.GetBytes(text);
        Encoding.Unicode.GetBytes(text);
        char[] chars = text.ToCharArray();
        int code = 0;
        for (int index = 1; index <= chars.Length - 1; index++)
        {
            // OR-ing with 65536 and then subtracting 65536 leaves the char's own value, because a
            // char never has that bit set.
            code = (chars[index] | 65536) - 65536;
            // Each branch tests the code after subtracting an offset. For example, 63251 - 59595 =
            // 3656 falls in the 3656 to 3660 window, so it becomes 3656. Codes that match no
            // branch are written back unchanged.
            if (((code - 59595) >= 3656) && ((code - 59595) <= 3660))
            {
                code = code - 59595;
            }
            else if (((code - 59581) >= 3656) && ((code - 59581) <= 3660))
            {
                code = code - 59581;
            }
            else if (((code - 59586) >= 3656) && ((code - 59586) <= 3660))
            {
                code = code - 59586;
            }
            else if (((code - 59597) >= 3636) && ((code - 59597) <= 3639))
            {
                code = code - 59597;
            }
            else if (code == 63248)
            {
                code = 3633;
            }
            else if (code == 63249)
            {
                code = 3661;
            }
            else if (code == 63250)
            {
                code = 3655;
            }
            else if (((code - 59616) >= 3640) && ((code - 59616) <= 3642))
            {
                code = code - 59616;
            }
            else if (code == 63232)
            {
                code = 3600;
            }
            else if (code == 63247)
            {
                code = 3597;
            }
            else if (code == 3653)
            {
                code = 3634;
            }

            chars[index] = (char)(code);
        }

        return new string(chars);
    }

    /// <summary>
    /// Returns one fixed table string.
    /// </summary>
    public static string DefaultMarkup()
    {
        return StringTable.Get(-2033483546);
    }

    /// <summary>
    /// Swaps two specific values for their substitutes; any other value, including one that matches
    /// neither, is returned unchanged.
    /// </summary>
    public static string MapKnownValue(string value)
    {
        if (value == StringTable.Get(-2033482869))
        {
            return StringTable.Get(-2033482755);
        }
        else if (value == StringTable.Get(-2033482776))
        {
            return StringTable.Get(-2033482789);
        }
        return value;
    }

    /// <summary>
    /// Maps levels -3 to 5 onto nine labels; any other level falls back to the label for 0.
    /// </summary>
    public static string LevelToLabel(int level)
    {
        switch (level)
        {
            case -3:
                return StringTable.Get(-2033468363);
            case -2:
                return StringTable.Get(-2033468374);
            case -1:
                return StringTable.Get(-2033468392);
            case 0:
                return StringTable.Get(-2033468404);
            case 1:
                return StringTable.Get(-2033468413);
            case 2:
                return StringTable.Get(-2033468297);
            case 3:
                return StringTable.Get(-2033468315);
            case 4:
                return StringTable.Get(-2033468326);
            case 5:
                return StringTable.Get(-2033468341);
            default:
                return StringTable.Get(-2033468404);
        }
    }
    /// <summary>
    /// The inverse of LevelToLabel, so labels round-trip for levels -3 to 5. An unknown label gives
    /// 0.
    /// </summary>
    public static int LabelToLevel(string label)
    {
        if (label == StringTable.Get(-2033468363))
            return -3;
        if (label == StringTable.Get(-2033468374))
            return -2;
        if (label == StringTable.Get(-2033468392))
            return -1;
        if (label == StringTable.Get(-2033468404))
            return 0;
        if (label == StringTable.Get(-2033468413))
            return 1;
        if (label == StringTable.Get(-2033468297))
            return 2;
        if (label == StringTable.Get(-2033468315))
            return 3;
        if (label == StringTable.Get(-2033468326))
            return 4;
        if (label == StringTable.Get(-2033468341))
            return 5;
        return 0;
    }
    /// <summary>
    /// Null or empty input is returned as it is, which avoids a Substring length of -1.
    /// </summary>
    private static string RemoveLastCharacter(string text)
    {
        if (string.IsNullOrEmpty(text))
        {
            return text;
        }
        return text.Substring(0, (text.Length - 1));
    }
    /// <summary>
    /// Because the text ends with the pattern, LastIndexOf finds that trailing occurrence, and only
    /// it is cut off.
    /// </summary>
    private static string TrimTrailingPattern(string text)
    {
        string ptn = StringTable.Get(-2033468232);
        if (text.EndsWith(ptn))
        {
            return text.Substring(0, (text.LastIndexOf(ptn)));
        }
        return text;
    }

    /// <summary>
    /// Takes the base directory from the book location up to the later of two separators, and adds
    /// one separator back. If neither separator occurs, the index is -1 and Substring throws before
    /// any rewriting happens.
    /// </summary>
    public static string RewriteXmlImageSources(string originalDoc, string bookLocation, double backgroundScale, double fontSize)
    {
        int separatorIndex = bookLocation.LastIndexOf(StringTable.Get(-2033468243));
        if (bookLocation.LastIndexOf(StringTable.Get(-2033479443)) > separatorIndex)
        {
            separatorIndex = bookLocation.LastIndexOf(StringTable.Get(-2033479443));
        }
        string baseDirectory = bookLocation.Substring(0, separatorIndex) + StringTable.Get(-2033468243);
        string result = originalDoc;

        string pattern = StringTable.Get(-2033468251);
        // Each match is normalised so it can be parsed as XML on its own. Any parse failure, or a
        // missing attribute, throws inside the try; the catch logs it and leaves that match
        // unrewritten.
        foreach (System.Text.RegularExpressions.Match m in Regex.Matches(originalDoc, pattern))
        {
            try
            {
                string item = m.Value;
                if (item.EndsWith(StringTable.Get(-2033468232)))
                {
                    item = TrimTrailingPattern(item);
                }
                // When the item lacks the closing text, its last character is replaced with that
                // text rather than the text being appended.
                if (!item.EndsWith(StringTable.Get(-2033468209)))
                {
                    item = RemoveLastCharacter(item) + StringTable.Get(-2033468209);
                }

                AppHelpers.LogMessage(StringTable.Get(-2033468218) + item);

                string xmlOrgImagePath = XDocument.Parse(item).Root.Attribute(StringTable.Get(-2033468119)).Value.Trim();
                if (xmlOrgImagePath != null)
                {
                    // Paths that start with either of two prefixes are skipped, and only the
                    // remaining paths are resolved on disk.
                    if (!xmlOrgImagePath.StartsWith(StringTable.Get(-2033468125)) && !xmlOrgImagePath.StartsWith(StringTable.Get(-2033468143)))
                    {
                        string imagePath = xmlOrgImagePath.Replace(StringTable.Get(-2033477730), StringTable.Get(-2033477744)).Replace('/', '\\');
                        string directory = baseDirectory;
                        string relativePath = imagePath;
                        if (directory.Contains(StringTable.Get(-2033468243)))
                        {
                            directory = directory.Replace('/', '\\');
                        }

                        // Each leading three-character prefix removes one step from the relative
                        // path and drops the last two split segments of the directory. For
                        // example, "C:\a\b\" splits into "C:", "a", "b" and an empty segment.
                        // Keeping the first two gives "C:\a\", because the trailing separator
                        // produces that empty segment and so only one real folder is lost.
                        while (relativePath.StartsWith(StringTable.Get(-2033468154)))
                        {
                            relativePath = relativePath.Substring(3, (relativePath.Length - 3));
                            string[] directoryStructure = directory.Split('\\');
                            directory = string.Empty;
                            for (int i = 0; i < (directoryStructure.Length - 2); i++)
                            {
                                directory += directoryStructure[i] + StringTable.Get(-2033479443);
                            }
                        }

                        string imageFullPath = directory + relativePath;

                        // Only images that resolve to an existing file get wrapped: fixed pieces
                        // go around the original path and the normalised item, and every
                        // occurrence of the raw match text in the result is replaced.
                        if (System.IO.File.Exists(imageFullPath))
                        {
                            string imageMatch = m.ToString();
                            string temp = item;
                            AppHelpers.LogMessage(StringTable.Get(-2033468040) + temp);
                            temp = StringTable.Get(-2033468068) + xmlOrgImagePath + StringTable.Get(-2033468090) + temp + StringTable.Get(-2033467975);

                            XmlTextParser.FindTagContent(item, StringTable.Get(-2033468119));
                            if (System.IO.File.Exists(imageFullPath))
                            {
                                result = result.Replace(imageMatch, temp);
                            }
                        }
                        else
                        {
                            AppHelpers.LogMessage(StringTable.Get(-2033467982) + baseDirectory + xmlOrgImagePath);
                        }
                    }

                }
            }
            catch (Exception exception)
            {
                AppHelpers.LogMessage(StringTable.Get(-2033468005) + exception.Message);
                AppHelpers.LogMessage(StringTable.Get(-2033468027) + exception.StackTrace);
            }
        }

        // The second pattern is only logged against the rewritten result; it does not change what
        // is returned.
        pattern = StringTable.Get(-2033467920);
        foreach (System.Text.RegularExpressions.Match m in Regex.Matches(result, pattern))
        {
            AppHelpers.LogMessage(StringTable.Get(-2033467967) + m.ToString());
        }

        return result;

    }
}
