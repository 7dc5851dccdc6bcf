/*
 * Application class that opens the start window from a string-table URI and loads every theme at
 * startup. StartSession creates a ThemeWatcher, records its current state, and subscribes
 * OnThemeChanged to the static SessionStarted event, which updates the state and resets the main
 * window's theme. On exit it unsubscribes, shuts down and kills its own process.
 */
using System;
using System.Diagnostics;
using System.Windows;

namespace App.Ui
{
    public sealed partial class MainApplication : Application
    {
        public ThemeWatcher Session;

        public static EventHandler<ThemeWatcher.ThemeChangedEventArgs> SessionStarted;

        public MainApplication()
        {
            this.StartupUri = new(StringTable.Get(-2033469171), System.UriKind.Relative);
        }

        protected override void OnStartup(StartupEventArgs e)
        {
            base.OnStartup(e);
            ThemeLoader.LoadAllThemes();
        }

        public void StartSession()
        {
            this.Session = new ThemeWatcher();
            // The state is read before watching starts, so it has a value even if no change event
            // ever fires.
            this.state = this.Session.ReadThemeFromRegistry();
            this.Session.StartWatching();
            if (MainApplication.SessionStarted != null)
            {
                // Removing before adding leaves at most one subscription of this handler when
                // StartSession runs more than once.
                MainApplication.SessionStarted -= new EventHandler<ThemeWatcher.ThemeChangedEventArgs>(OnThemeChanged);
            }
            MainApplication.SessionStarted += new EventHandler<ThemeWatcher.ThemeChangedEventArgs>(OnThemeChanged);
        }

        private void OnThemeChanged(object sender, ThemeWatcher.ThemeChangedEventArgs e)
        {
            this.state = e.GetState();
            ((MainWindow2)Current.MainWindow).ResetTheme();
            Console.WriteLine(StringTable.Get(-2033469146));
        }

        protected override void OnExit(ExitEventArgs e)
        {
            base.OnExit(e);
            try
            {
                if (MainApplication.SessionStarted != null)
                {
                    MainApplication.SessionStarted -= new EventHandler<ThemeWatcher.ThemeChangedEventArgs>(OnThemeChanged);
                }
                Current?.Shutdown();
                // Killing the process ends it even if other threads are still running; any
                // exception during this teardown is swallowed.
                Process.GetCurrentProcess()?.Kill();
            }
            catch (Exception)
            {
            }
        }

        private ProcessState state = ProcessState.Unknown;
    }
}
