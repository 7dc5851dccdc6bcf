namespace valtara.Messages
{
    internal static class EnglishMessages
    {
        /// <summary>
        /// Put on a login reply that says nothing of the DALTEREN check.
        /// </summary>
        public const string DALTEREN_CheckFailed_LocalIsLogin = "The DALTEREN check did not run; signed in locally.";
    }
}
