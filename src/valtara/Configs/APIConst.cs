namespace valtara.Configs
{
    /// <summary>
    /// Values every request body carries (see BaseRequest).
    /// </summary>
    internal static class APIConst
    {
        public const string JSON_WS_VALUE_APP_ID = "AlvaTix";
        public const string JSON_WS_VALUE_APP_PLATFORM = "windows";
        /// <summary>
        /// Filled with the retry count.
        /// </summary>
        public const string JSON_WS_VALUE_APP_TYPE_ID = "{0}";
    }
}
