/*
 * A window that lists names as clickable items and closes with a true dialog result when one is
 * clicked. The clicked name can then be read through GetSelectedName. LoadItems must be called
 * after construction to fill the list. If the window closes any other way, the selected name stays
 * empty.
 */
namespace App.Ui
{
    using System.Collections.ObjectModel;
    using System.ComponentModel;
    using System.Windows;
    using System.Windows.Input;

    public sealed partial class SelectionDialog : Window
    {
        private ObservableCollection<NotifyingLocalizedItem> items = new ObservableCollection<NotifyingLocalizedItem>();
        private string selectedName = string.Empty;

        public SelectionDialog()
        {
            this.InitializeComponent();
        }

        public SelectionDialog(string title)
        {
            this.InitializeComponent();
            this.Title = title;
            this.titleText.Text = title;
        }

        public string GetSelectedName() => this.selectedName;

        public void SetSelectedName(string name) => this.selectedName = name;

        /// <summary>
        /// The window height is 60 per name plus 75, so three names give 255. Items are appended to
        /// the existing collection, so a second call lists the names again.
        /// </summary>
        public void LoadItems(string[] names)
        {
            int count = names.Length;
            this.Height = (double)(60 * count + 75);
            foreach (var name in names)
            {
                this.items.Add(new NotifyingLocalizedItem(name));
            }

            this.itemsList.ItemsSource = this.items;
            this.itemsList.DataContext = this.items;
        }

        #region Event Handler

        /// <summary>
        /// Only a StackPanel whose data context is a NotifyingLocalizedItem records a selection;
        /// the cast throws for any other sender.
        /// </summary>
        private void OnItemMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            var context = ((System.Windows.Controls.StackPanel)sender).DataContext;
            if (context is NotifyingLocalizedItem)
            {
                var item = context as NotifyingLocalizedItem;
                this.SetSelectedName(item.Name);
                base.DialogResult = true;
            }
        }

        private void OnClosing(object sender, CancelEventArgs e)
        {
        }

        private void OnCloseClick(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        #endregion
    }
}
