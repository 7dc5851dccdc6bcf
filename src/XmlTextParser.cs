/*
 * Cleans and queries XML text. StripMarkup removes whatever a table pattern matches, and the parse
 * and load methods run it before building an XDocument. The Extract methods either return regex
 * matches for a tag, kept only when every filter tag has content, or flatten element text from a
 * parsed tree.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Xml.Linq;

internal sealed class XmlTextParser
{
	public XmlTextParser()
	{
	}

	public static string StripMarkup(string text)
	{
		return Regex.Replace(text, StringTable.bti(-2033469320), string.Empty);
	}

	public static XDocument ParseXml(string text)
	{
		text = StripMarkup(text);
		return XDocument.Parse(text);
	}

	/// <summary>
	/// A missing file gives null rather than an exception. The loaded root is turned back into
	/// text, stripped and parsed again, so a file gets the same cleaning as ParseXml. Root.ToString
	/// leaves out any XML declaration.
	/// </summary>
	public static XDocument LoadXmlFile(string path)
	{
		if (!File.Exists(path))
		{
			return null;
		}
		XDocument document;
		using (FileStream stream = File.Open(path, FileMode.Open))
		{
			document = XDocument.Load(stream);
		}
		return XDocument.Parse(StripMarkup(document.Root.ToString()));
	}

	public static List<string> ExtractMatches(string text, string tag)
	{
		string[] filters = new string[0];
		return ExtractFilteredMatches(text, tag, filters);
	}

	public static List<string> ExtractMatchesAny(string text, string[] filters)
	{
		return ExtractFilteredMatches(text, string.Empty, filters);
	}

	/// <summary>
	/// tag goes into the pattern unescaped and appears twice, so regex metacharacters in it change
	/// the pattern. With no filters every match is kept. With filters, a match is kept only if
	/// FindTagContent returns non-empty text for every filter.
	/// </summary>
	public static List<string> ExtractFilteredMatches(string text, string tag, string[] filters)
	{
		string pattern;
		List<string> result = new List<string>();
		pattern = StringTable.bti(-2033469348) + tag;
		pattern += StringTable.bti(-2033469356);
		pattern = pattern + StringTable.bti(-2033469368) + tag + StringTable.bti(-2033469373);
		foreach (Match match in Regex.Matches(text, pattern))
		{
			string matchText = match.ToString();
			bool keep = true;
			foreach (string filter in filters)
			{
				string content = FindTagContent(matchText, filter);
				if (content == null || string.Empty.Equals(content))
				{
					keep = false;
				}
			}
			if (keep)
			{
				result.Add(matchText);
			}
		}
		return result;
	}

	public static string FindTagContent(string text, string name)
	{
		// A failed Regex.Match gives an empty string, not null. When the first match contains both
		// markers, the one that comes first picks one of two other suffix patterns, and the search
		// runs again on the whole text.
		string pattern = name + StringTable.bti(-2033469257);
		string content = Regex.Match(text, pattern).ToString();
		if (content.Contains(StringTable.bti(-2033479389)) && content.Contains(StringTable.bti(-2033477236)))
		{
			if (content.IndexOf(StringTable.bti(-2033479389)) < content.IndexOf(StringTable.bti(-2033477236)))
			{
				pattern = name + StringTable.bti(-2033469285);
			}
			else
			{
				pattern = name + StringTable.bti(-2033469306);
			}
			content = Regex.Match(text, pattern).ToString();
		}
		return content;
	}

	public static List<string> ExtractXmlTexts(string text)
	{
		// One table string is replaced by another before parsing.
		text = text.Replace(StringTable.bti(-2033469203), StringTable.bti(-2033469215));
		return ExtractElementValues(XDocument.Parse(text).Root);
	}

	/// <summary>
	/// Each child adds its whole Value, the joined text of all its descendants. The method then
	/// recurses on each grandchild, which adds the grandchild's children but not the grandchild
	/// itself. For example,
	/// &lt;r&gt;&lt;a&gt;&lt;b&gt;&lt;c&gt;x&lt;/c&gt;&lt;/b&gt;&lt;/a&gt;&lt;/r&gt; gives ["x",
	/// "x"].
	/// </summary>
	public static List<string> ExtractElementValues(XElement element)
	{
		List<string> values = new List<string>();
		foreach (XElement child in element.Elements())
		{
			values.Add(child.Value);
			if (child.Elements().Count() > 0)
			{
				foreach (XElement grandChild in child.Elements())
				{
					values.AddRange(ExtractElementValues(grandChild));
				}
			}
		}
		return values;
	}
}
