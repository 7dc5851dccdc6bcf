/// <summary>
/// Default values of the theme and sorting settings.
/// </summary>
internal static class Theme
{
    internal static class Resource
    {
        /// <summary>
        /// Follows the Windows theme; "Dark" or "Light" overrides it.
        /// </summary>
        public const string systemThemeAuto = "Auto";
        public const string SortByNewFirst = "SortByNewFirst";
    }
}
