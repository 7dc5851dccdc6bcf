namespace App.Ui
{
    /// <summary>
    /// Texts of the main window's prompts.
    /// </summary>
    public static class MessageTexts
    {
        public static string GetExitConfirmation()
        {
            return StringExtensions.Localize("Close the book and exit?");
        }
    }
}
