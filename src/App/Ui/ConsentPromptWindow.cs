using System.Windows;

namespace App.Ui
{
    /// <summary>
    /// Asks in which of a book's two formats it is opened. GetMessage gives the chosen format's key
    /// and GetConsentGiven whether the choice is to be kept; picking a format closes the window
    /// with DialogResult true.
    /// </summary>
    public sealed partial class ConsentPromptWindow : Window
    {
        private string message;

        public ConsentPromptWindow()
        {
            InitializeComponent();
            FirstButton.Content = StringExtensions.Localize(StringTable.bti(-2033457249));
            SecondButton.Content = StringExtensions.Localize(StringTable.bti(-2033457263));
        }

        public string GetMessage()
        {
            return message;
        }

        public bool GetConsentGiven()
        {
            return RememberBox.IsChecked == true;
        }

        private void OnFirstClick(object sender, RoutedEventArgs e)
        {
            message = StringTable.bti(-2033457249);
            DialogResult = true;
        }

        private void OnSecondClick(object sender, RoutedEventArgs e)
        {
            message = StringTable.bti(-2033457263);
            DialogResult = true;
        }
    }
}
