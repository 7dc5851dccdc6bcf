/*
 * Defines a progress window that shows a localized status line, a detail line and a progress bar
 * whose maximum and value callers set. Closing the window hides it instead, so the same instance
 * can be shown again. VisibilityConverter turns an int into Visibility for bindings.
 */
#pragma warning disable
using valtara.Business.LocalizedString;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

namespace App.Ui
{
    public sealed partial class ProgressWindow : Window
    {
        public ProgressWindow()
        {
            InitializeComponent();
            // The status line is localized once here; ResetStatus can restore it later.
            ResetStatus();
        }

        // Set status text
        public void ResetStatus()
        {
            statusText.Text = StringExtensions.Localize(StringTable.bti(-2033471205));
        }

        // Set detail text
        public void SetDetailText(string subtitle)
        {
            detailText.Text = subtitle;
        }

        // Set progress bar maximum value
        public void SetMaximumValue(double max)
        {
            progressBar.Maximum = max;
        }

        // Set current progress bar value
        public void SetProgressValue(double value)
        {
            progressBar.Value = value;
        }

        // Cancel close: cancel the closing event, just hide
        private void OnClosing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // Cancelling the close keeps the window object alive; it is only hidden.
            e.Cancel = true;
            this.Visibility = Visibility.Hidden;
        }
    }

    // Value converter: int -> Visibility
    public sealed class VisibilityConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // The bound value must be a boxed int, or the cast throws.
            int num = (int)value;
            // Only zero shows the element; any other number, negative ones too, collapses it.
            if (num == 0)
            {
                return Visibility.Visible;
            }
            return Visibility.Collapsed;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return null;
        }
    }
}
