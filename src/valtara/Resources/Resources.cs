namespace valtara.Resources
{
    /// <summary>
    /// Messages shown to the user that are not tied to a screen.
    /// </summary>
    internal static class Resources
    {
        /// <summary>
        /// The message of an error that has no message of its own; {0} is its code.
        /// </summary>
        internal static string NameAndReason
        {
            get { return "Something went wrong (error {0})."; }
        }
    }
}
