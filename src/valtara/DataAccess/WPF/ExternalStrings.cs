namespace valtara.DataAccess.WPF
{
    /// <summary>
    /// Texts and formats the reader uses for its menus, bookmarks and book structure. The menu and
    /// bookmark texts are the program's own, not part of this source, so they are empty.
    /// </summary>
    internal static class ExternalStrings
    {
        internal static class lps
        {
            public const string BookMark = "";
            public const string ExitFullScreen = "";
            public const string FullScreen = "";
            public const string Image = "Image";
            public const string Link = "Link";
            public const string Media = "";
            public const string Page = "";
            public const string ReviewText = "";
            public const string Share = "";
            public const string TOC = "";
            public const string Video = "Video";
            /// <summary>Joins a link to the language it is shown in.</summary>
            public const string _ = "_";
            /// <summary>The format of the reading dates the service and the bookmarks store.</summary>
            public const string strdfLYydMdTHHmmssSZ = "yyyy-MM-dd'T'HH:mm:ss'Z'";
            /// <summary>The structure code of a chapter entry.</summary>
            public const string struc_chapter = "struc_chapter";
        }
    }
}
