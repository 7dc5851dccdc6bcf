namespace valtara
{
    /// <summary>
    /// Header names and values of the account service calls (UserApiClient).
    /// </summary>
    internal static class Common
    {
        public const string d4cVersion = "X-Version";
        public const string d4cCredential = "X-Credential";
        public const string d4cUserAgent = "User-Agent";
        public const string d4cxClientVersion = "X-Client-Version";
        public const string headerVersion = "1";
        public const string headerCredential = Configs.APIConst.JSON_WS_VALUE_APP_ID;
        public static readonly string d4cversionno = AppPaths.VersionString;
    }
}
