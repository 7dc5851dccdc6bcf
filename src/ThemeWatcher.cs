/*
 * Keeps the application theme in step with the Windows light/dark setting or the signed-in user's
 * own choice. StartWatching applies the theme once, then listens for WMI registry changes to the
 * user's AppsUseLightTheme value and for SystemParameters changes. Each such event only restarts
 * an 800 ms timer. Its tick reads the theme again, loads it through ThemeLoader and raises
 * MainApplication.SessionStarted.
 */
using System.Management;
using System.Windows.Media.Media3D;
using System.Windows.Media.Effects;
using System.Windows.Interop;
using System.Runtime;
using System.Security.Policy;
using System.Net.Http;
using Newtonsoft.Json;
using WPFCustomMessageBox;
using System.Windows.Forms;
using System;
using System.Net.Http.Headers;
using System.Windows.Threading;
using valtara.DataAccess.WebService;
using valtara.Business.User.Model;
using System.Windows.Controls;
using Microsoft.Web.WebView2.Core;
using App.Ui;

public sealed partial class ThemeWatcher
{
	/// <summary>
	/// Static, so GetCurrentTheme on any instance returns whatever any instance last read or set.
	/// </summary>
	private static ProcessState CurrentThemeColor;
	public bool IsWatching = true;
	private DispatcherTimer CheckSystemTheme = new DispatcherTimer() { Interval = new System.TimeSpan(0, 0, 0, 0, 800), IsEnabled = false };

	public ThemeWatcher()
	{
	}
	public ProcessState GetCurrentTheme()
	{
		return CurrentThemeColor;
	}
	public void SetCurrentTheme(ProcessState _ThemeColors)
	{
		CurrentThemeColor = _ThemeColors;
	}


	public void StartWatching()
	{
		// The user's SID selects their hive under HKEY_USERS; backslashes in the key path are
		// doubled because WQL string literals use backslash as an escape.
		var currentIdentity = System.Security.Principal.WindowsIdentity.GetCurrent();
		// A registry event query on the user's key under HKEY_USERS, for the one value.
		var scopeString = String.Format(System.Globalization.CultureInfo.InvariantCulture,
		@"SELECT * FROM RegistryValueChangeEvent WHERE Hive = 'HKEY_USERS' AND KeyPath = '{0}\\{1}' AND ValueName = '{2}'",
		currentIdentity.User.Value,
		@"SOFTWARE\Microsoft\Windows\CurrentVersion\Themes\Personalize".Replace(@"\", @"\\"),
		"AppsUseLightTheme");
		try
		{
			// Applies the theme before anything is subscribed; if this call or the watcher setup
			// throws, the catch leaves the theme at None and IsWatching false.
			GetSystemTheme();
			var watcher2 = new ManagementEventWatcher(scopeString);
			watcher2.EventArrived += CurrentTheme;
			System.Windows.SystemParameters.StaticPropertyChanged += CurrentTheme;
			watcher2.Start();
			IsWatching = true;
		}
		catch (Exception)
		{
			CurrentThemeColor = ProcessState.None;
			IsWatching = false;
		}

		// Attached after the try, so the timer still refreshes the theme when WMI watching failed
		// and RestartRefreshTimer is called directly.
		CheckSystemTheme.Tick += CheckSystemTheme_Tick;
	}

	private void ChangeCurrentTheme(ProcessState themeColors)
	{
		if (themeColors == ProcessState.Dark)
		{
			ThemeLoader.LoadDefaultTheme();
		}
		else
		{
			ThemeLoader.LoadAlternateTheme();
		}
	}

	private void CurrentTheme(object sender, System.ComponentModel.PropertyChangedEventArgs e)
	{
		RestartRefreshTimer();
	}

	private void CurrentTheme(object sender, System.Management.EventArrivedEventArgs e)
	{
		RestartRefreshTimer();
	}

	public void RestartRefreshTimer()
	{
		CheckSystemTheme.IsEnabled = true;
		// Stop then Start resets the countdown: events at 0, 300 and 600 ms give a single tick
		// near 1400 ms.
		CheckSystemTheme.Stop();
		CheckSystemTheme.Start();
	}
	private void CheckSystemTheme_Tick(object sender, EventArgs e)
	{
		// Makes the timer one-shot; the event below is raised on each tick whether or not the
		// theme changed.
		CheckSystemTheme.IsEnabled = false;
		GetSystemTheme();

		var changeEventArgs = new ThemeChangedEventArgs();
		changeEventArgs.SetCurrentTheme(CurrentThemeColor);
		MainApplication.SessionStarted?.Invoke(this, changeEventArgs);
	}

	private void GetSystemTheme()
	{
		var iUser = ServiceLocator2.GetLogger().GetCurrentUser();

		// A stored user choice of "Dark" or "Light" wins; any other value defers to the Windows
		// setting.
		if (iUser.SystemTheme == "Dark")
		{
			CurrentThemeColor = ProcessState.Dark;
		}
		else if (iUser.SystemTheme == "Light")
		{
			CurrentThemeColor = ProcessState.Light;
		}
		else
		{
			CurrentThemeColor = ReadThemeFromRegistry();
		}
		ChangeCurrentTheme(CurrentThemeColor);
	}

	public ProcessState ReadThemeFromRegistry()
	{
		var theme = ProcessState.Light;
		try
		{
			using (var regKey = Microsoft.Win32.Registry.CurrentUser.OpenSubKey(@"SOFTWARE\Microsoft\Windows\CurrentVersion\Themes\Personalize"))
			{
				var registryValueObject = regKey?.GetValue("AppsUseLightTheme");
				// A missing key or a missing value counts as light.
				if (registryValueObject == null)
				{
					return ProcessState.Light;
				}

				// A non-integer value throws here and the catch returns Light; otherwise 0 gives
				// Dark and 1 gives Light.
				var isLightTheme = (int)registryValueObject > 0;
				if (System.Windows.SystemParameters.HighContrast)
				{
					theme = ProcessState.HighContrast;
				}
				theme = isLightTheme ? ProcessState.Light : ProcessState.Dark;
			}

			return theme;
		}
		catch (Exception)
		{
			return theme;
		}
	}

	/// <summary>
	/// Re-reads the theme for the user now signed in; the change is raised after the debounce.
	/// </summary>
	public void bpg()
	{
		RestartRefreshTimer();
	}

	/// <summary>
	/// Loads the language the user has set, after it changed.
	/// </summary>
	public void ApplyLanguage()
	{
		ServiceLocator2.GetLanguageManager().Reset();
	}

	/// <summary>
	/// Whether Windows runs in a traditional-Chinese display language, which adds that script to
	/// the language choices.
	/// </summary>
	public bool HasTraditionalChinese
	{
		get
		{
			string name = System.Globalization.CultureInfo.InstalledUICulture.Name;
			// Matches the three region tags or a script-tagged name such as "zh-Hant-TW"; "zh-CN"
			// gives false.
			return name == "zh-TW" || name == "zh-HK" || name == "zh-MO" || name.StartsWith("zh-Hant");
		}
	}

	public sealed partial class ThemeChangedEventArgs
	{
		private ProcessState CurrentTheme;
		public ThemeChangedEventArgs()
		{
		}

		public ProcessState GetState()
		{
			return CurrentTheme;
		}

		public void SetCurrentTheme(ProcessState theme)
		{
			CurrentTheme = theme;
		}
	}
}
