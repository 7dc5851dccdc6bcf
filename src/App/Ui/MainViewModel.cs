using System.Windows;

namespace App.Ui
{
    /// <summary>
    /// The main window's state: its colour theme and whether it is maximized. Every assignment
    /// raises PropertyChanged, so assigning the same theme again re-applies it.
    /// </summary>
    public sealed class MainViewModel : ObservableObject
    {
        private ThemeColor themeColor;
        private WindowState state;

        public ThemeColor theme
        {
            get { return themeColor; }
            set
            {
                themeColor = value;
                RaisePropertyChanged(nameof(theme));
            }
        }

        public WindowState windowState
        {
            get { return state; }
            set
            {
                state = value;
                RaisePropertyChanged(nameof(windowState));
            }
        }
    }
}
