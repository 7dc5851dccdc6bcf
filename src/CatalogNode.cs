/*
 * Holds a table-of-contents tree. LoadTreeAsync picks a loader by file extension. One loader
 * builds nodes from XML elements recursively and fills in parent, depth and path. The other pulls
 * flat key and title pairs out of a text file with a regular expression. Nodes can then search
 * their subtree by key or by title, flatten titles into prefixed lines, and render themselves as
 * text. Nodes from the text loader have no parent and null Children.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Xml.Linq;

public sealed class CatalogNode
{
    public List<CatalogNode> Children;

    public string Title;

    public string Key;

    public CatalogNode Parent;

    public int Depth;

    public string Path = string.Empty;

    /// <summary>
    /// Nothing is awaited, so all the work runs on the caller's thread and the task is already
    /// complete when it is returned.
    /// </summary>
    public static async Task<List<CatalogNode>> LoadTreeAsync(string filePath)
    {
        List<CatalogNode> nodes;
        // The lowercased path is compared with a fixed extension. Paths without it go to the regex
        // loader; the rest are read as XML and parsed from one named child of the root.
        if (!filePath.ToLower().EndsWith(StringTable.bti(-2033467740)))
        {
            AppHelpers.LogMessage(StringTable.bti(-2033467751) + filePath);
            nodes = CatalogNode.LoadFromFile(filePath);
        }
        else
        {
            // Top-level nodes get a null parent, so they keep Depth 0 and an empty Path.
            nodes = CatalogNode.ParseChildren(XmlTextParser.LoadXmlFile(filePath).Root.Element(StringTable.bti(-2033467766)), null);
        }

        return nodes;
    }

    /// <summary>
    /// Recursive: a node's Depth and Path are set before its children are parsed, so each child
    /// builds on its parent's.
    /// </summary>
    public static List<CatalogNode> ParseChildren(XElement element, CatalogNode parent)
    {
        List<CatalogNode> nodes = new List<CatalogNode>();
        foreach (XElement childElement in element.Elements(StringTable.bti(-2033467655)))
        {
            CatalogNode node = new CatalogNode();
            // Title is read from two levels down and Key from an attribute; a missing element or
            // attribute makes .Value throw NullReferenceException.
            node.Title = childElement.Element(StringTable.bti(-2033467666)).Element(StringTable.bti(-2033467681)).Value;
            node.Key = childElement.Element(StringTable.bti(-2033479628)).Attribute(StringTable.bti(-2033468119)).Value;
            node.Parent = parent;
            nodes.Add(node);
            if (node.Parent != null)
            {
                node.Depth = parent.Depth + 1;
                // Each level prepends a fixed prefix to its parent's Path, so a node at depth 2
                // carries the prefix twice.
                node.Path = StringTable.bti(-2033467696) + node.Parent.Path;
            }
            // Recursion stops at elements with no matching children, which get an empty list
            // rather than null.
            List<CatalogNode> children = CatalogNode.ParseChildren(childElement, node);
            node.Children = children;
        }

        return nodes;
    }

    public static List<CatalogNode> LoadFromFile(string filePath)
    {
        List<CatalogNode> nodes;
        List<CatalogNode> result;
        try
        {
            string content = System.IO.File.ReadAllText(filePath);
            nodes = new List<CatalogNode>();
            System.Text.RegularExpressions.MatchCollection matchCollection = System.Text.RegularExpressions.Regex.Matches(content, StringTable.bti(-2033467701), System.Text.RegularExpressions.RegexOptions.IgnoreCase);
            foreach (System.Text.RegularExpressions.Match match in matchCollection)
            {
                // Only matches with three groups are kept: group 0 is the whole match, group 1 the
                // key and group 2 the title.
                if (match.Success && match.Groups.Count == 3)
                {
                    string key = match.Groups[1].Value;
                    string title = match.Groups[2].Value;
                    nodes.Add(new CatalogNode
                    {
                        Title = title,
                        Key = key
                    });
                }
            }

            result = nodes;
        }
        catch
        {
            result = new List<CatalogNode>();
        }

        return result;
    }

    /// <summary>
    /// Walks the tree depth first, adding each child's Path-prefixed title before its descendants'
    /// titles. The node's own title is not included. A node whose Children is null returns null,
    /// not an empty list.
    /// </summary>
    public List<string> FlattenTitles()
    {
        if (this.Children == null)
        {
            return null;
        }

        List<string> titles = new List<string>();
        foreach (CatalogNode child in this.Children)
        {
            titles.Add(child.Path + child.Title);
            List<string> childTitles = child.FlattenTitles();
            if (childTitles != null)
            {
                titles.AddRange(childTitles);
            }
        }

        return titles;
    }

    public CatalogNode FindByKey(string key)
    {
        if (key == null)
        {
            return null;
        }

        // Both keys are cut at the first occurrence of a separator string before they are
        // compared, so keys that differ only after it still match.
        if (key.Contains(StringTable.bti(-2033467615)))
        {
            key = key.Substring(0, key.IndexOf(StringTable.bti(-2033467615)));
        }

        string ownKey = this.Key;
        if (ownKey.Contains(StringTable.bti(-2033467615)))
        {
            ownKey = ownKey.Substring(0, ownKey.IndexOf(StringTable.bti(-2033467615)));
        }

        // A substring also counts: a search key that contains this node's key returns this node,
        // so an ancestor with a shorter key wins over its descendants. An empty own key matches
        // every search key.
        if (key.Equals(ownKey) || key.Contains(ownKey))
        {
            return this;
        }

        if (this.Children == null)
        {
            return null;
        }

        // The search checks this node first and then its children in order, and the first match
        // wins.
        CatalogNode found = null;
        foreach (CatalogNode child in this.Children)
        {
            found = child.FindByKey(key);
            if (found != null)
            {
                break;
            }
        }

        return found;
    }

    public CatalogNode FindByTitle(string title)
    {
        if (title == null)
        {
            return null;
        }

        // Titles must match exactly, in a case-sensitive, ordinal comparison.
        if (title.Equals(this.Title))
        {
            return this;
        }

        if (this.Children == null)
        {
            return null;
        }

        CatalogNode found = null;
        foreach (CatalogNode child in this.Children)
        {
            found = child.FindByTitle(title);
            if (found != null)
            {
                break;
            }
        }

        return found;
    }

    /// <summary>
    /// Counts the parent links up to the root. For XML-loaded nodes this equals Depth, but here it
    /// is computed on each call.
    /// </summary>
    public int GetDepth()
    {
        int num = 0;
        CatalogNode node = this;
        while (node.Parent != null)
        {
            num++;
            node = node.Parent;
        }

        return num;
    }

    /// <summary>
    /// Throws when Children is null, as it is for nodes from the text loader. When the joined text
    /// of the children ends with a fixed string, its last character is dropped. The depth, the
    /// title and that text are then wrapped in fixed strings.
    /// </summary>
    public override string ToString()
    {
        string text = string.Empty;
        foreach (CatalogNode child in this.Children)
        {
            text += child.ToString();
        }

        if (text.EndsWith(StringTable.bti(-2033467623)))
        {
            text = text.Remove(text.Length - 1);
        }

        return string.Concat(new string[]
        {
            StringTable.bti(-2033467631),
            this.Depth.ToString(),
            StringTable.bti(-2033467641),
            this.Title,
            StringTable.bti(-2033467532),
            text,
            StringTable.bti(-2033467555)
        });
    }
}
