/*
 * Shows a yes/no update prompt, with a different message when the update is required, and then
 * opens a page or exits the application depending on the answer and on a feature flag.
 */
using System.Diagnostics;
using System.Windows;
using WPFCustomMessageBox;

internal sealed class UpdatePromptService
{
    public UpdatePromptService()
    {
    }

    public void ShowUpdatePrompt(bool isRequired, string downloadUrl)
    {
        MessageBoxResult result;

        if (isRequired)
            result = CustomMessageBox.ShowYesNo(StringTable.bti(-2033459754), string.Empty, StringTable.bti(-2033459555), StringTable.bti(-2033459570));
        else
            result = CustomMessageBox.ShowYesNo(StringTable.bti(-2033459461), string.Empty, StringTable.bti(-2033459555), StringTable.bti(-2033459570));

        switch (result)
        {
            case MessageBoxResult.Yes:
                // With the flag on, Yes opens the given download URL and exits only when the
                // update is required. With the flag off, Yes opens a fixed address from the string
                // table and always exits.
                if (AppPaths.IsFeatureEnabled)
                {
                    Process.Start(new ProcessStartInfo(downloadUrl) { UseShellExecute = true });

                    if (isRequired)
                        Application.Current.Shutdown();

                    return;
                }

                Process.Start(new ProcessStartInfo(StringTable.bti(-2033459366)) { UseShellExecute = true });
                Application.Current.Shutdown();
                return;

            // No exits only when the update is required. Any other result falls through and does
            // nothing.
            case MessageBoxResult.No:
                if (isRequired)
                    Application.Current.Shutdown();
                return;
        }
    }
}
