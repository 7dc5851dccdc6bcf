namespace App.Ui
{
    /// <summary>
    /// Texts of the main window's prompts. The program's own text is not part of this source, so
    /// the prompt is empty.
    /// </summary>
    public static class MessageTexts
    {
        public static string GetExitConfirmation()
        {
            return string.Empty;
        }
    }
}
