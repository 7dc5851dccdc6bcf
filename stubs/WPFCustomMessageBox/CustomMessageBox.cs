// Stand-in for the WPFCustomMessageBox package, which the registry does not serve: the three calls
// the program makes, shown with WPF's own MessageBox. WPF's MessageBox cannot relabel its buttons,
// so the button texts the callers pass are not shown: ShowOK shows an OK button, ShowYesNo shows
// Yes and No, and the result tells which one was pressed.
using System.Windows;

namespace WPFCustomMessageBox
{
    public static class CustomMessageBox
    {
        public static MessageBoxResult Show(string messageBoxText)
        {
            return MessageBox.Show(messageBoxText);
        }

        public static MessageBoxResult ShowOK(string messageBoxText, string caption, string okButtonText)
        {
            return MessageBox.Show(messageBoxText, caption, MessageBoxButton.OK);
        }

        public static MessageBoxResult ShowYesNo(string messageBoxText, string caption, string yesButtonText, string noButtonText)
        {
            return MessageBox.Show(messageBoxText, caption, MessageBoxButton.YesNo);
        }
    }
}
