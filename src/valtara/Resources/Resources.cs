namespace valtara.Resources
{
    /// <summary>
    /// Messages shown to the user that are not tied to a screen.
    /// </summary>
    internal static class Resources
    {
        /// <summary>
        /// The message of an error that has no message of its own. The program's text is not part
        /// of this source, so it is empty.
        /// </summary>
        internal static string NameAndReason
        {
            get { return string.Empty; }
        }
    }
}
