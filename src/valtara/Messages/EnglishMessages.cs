namespace valtara.Messages
{
    internal static class EnglishMessages
    {
        /// <summary>
        /// Put on a login reply that says nothing of the DALTEREN check. The program's text is not
        /// part of this source, so it is empty.
        /// </summary>
        public const string DALTEREN_CheckFailed_LocalIsLogin = "";
    }
}
