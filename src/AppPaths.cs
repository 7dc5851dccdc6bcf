/*
 * Provides application names, server endpoints and local folder paths as statics, most taken from
 * StringTable when the type initializes. Static fields initialize in the order they are written,
 * so the debug flag and ServerRoot are fixed before any value built from them. The methods compute
 * local folder paths on each call. GetDataFolder is the exception: it caches the folder reported
 * by LoginState and otherwise falls back to a path under local application data.
 */
using System;
using System.Linq;
using System.Reflection;

internal sealed class AppPaths
{
	public AppPaths()
	{

	}

	/// <summary>
	/// Read only during static initialization, by ActiveServerName, ServerRoot, ConfigPath and
	/// ReleaseChannel, so with false here each of these takes its second StringTable entry.
	/// </summary>
	public static bool IsDebugBuild = false;
	public static bool IsFeatureEnabled = true;
	public static string VersionString = GetAssemblyVersion();
	public static string BaseFolderName = StringTable.Get(-2033492722);
	public static string DataFolderName = StringTable.Get(-2033492667);
	/// <summary>
	/// These choices are made when the statics initialize, so changing IsDebugBuild later leaves
	/// them unchanged. The ALVATIX_SERVER environment variable, when set, takes the place of both
	/// server addresses (e.g. http://127.0.0.1:5080/ for the local stub service).
	/// </summary>
	public static string ActiveServerName = Environment.GetEnvironmentVariable("ALVATIX_SERVER") ?? (IsDebugBuild ? StringTable.Get(-2033492538) : StringTable.Get(-2033492603));
	public static string ServerRoot = Environment.GetEnvironmentVariable("ALVATIX_SERVER") ?? (IsDebugBuild ? StringTable.Get(-2033492386) : StringTable.Get(-2033492356));
	/// <summary>
	/// Each endpoint is ServerRoot plus a fixed suffix. This relies on ServerRoot being declared
	/// above: a field declared later would still be null here, and the concatenation would yield
	/// only the suffix.
	/// </summary>
	public static string ApiEndpoint = ServerRoot + StringTable.Get(-2033492299);
	public static string LoginEndpoint = ServerRoot + StringTable.Get(-2033492318);
	public static string UploadEndpoint = ServerRoot + StringTable.Get(-2033492231);
	public static string SyncEndpoint = ServerRoot + StringTable.Get(-2033492275);
	public static string StatusEndpoint = ServerRoot + StringTable.Get(-2033492191);
	/// <summary>
	/// Built on the roaming ApplicationData folder, while the path methods below build on
	/// LocalApplicationData.
	/// </summary>
	public static string AppDataPath = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) + StringTable.Get(-2033492102);
	public static string ConfigPath = IsDebugBuild ? StringTable.Get(-2033492158) : StringTable.Get(-2033492113);
	public static string DatabaseFileName = StringTable.Get(-2033492078);
	public static string SettingsFileName = StringTable.Get(-2033492003);
	public static string ChannelName = StringTable.Get(-2033493975);
	public static string ProductName = StringTable.Get(-2033493894);
	public static string VendorName = StringTable.Get(-2033493828);
	public static string AppFolderName = StringTable.Get(-2033493887);
	public static string UpdateFileName = StringTable.Get(-2033493817);
	public static string ServiceName = StringTable.Get(-2033493750);
	public static string ReleaseChannel = IsDebugBuild ? StringTable.Get(-2033493599) : StringTable.Get(-2033493679);
	public static string ReservedPath = string.Empty;
	public static string CachedDataFolder = string.Empty;

	public static string GetAppName()
	{
		return ProductName;
	}

	public static int GetRetryCount()
	{
		return 2;
	}

	/// <summary>
	/// Shared root for GetFallbackPath, GetLogFolder and GetBackupFolder, each of which appends its
	/// own StringTable suffix to this result.
	/// </summary>
	public static string GetLocalRootPath()
	{
		return GetLocalAppDataFolder() + StringTable.Get(-2033493518);
	}

	public static string GetLocalAppDataFolder()
	{
		return Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);
	}

	public static string GetFallbackPath()
	{
		return GetLocalRootPath() + StringTable.Get(-2033493538);
	}

	public static string GetDataFolder()
	{
		// LoginState is asked only while nothing non-empty is cached; once it returns a path,
		// later calls reuse that path without asking again.
		if (CachedDataFolder == string.Empty || CachedDataFolder == null)
		{
			CachedDataFolder = LoginState.GetInstance().GetDataFolderPath();
		}

		// The fallback path is returned but not cached, so each call made while LoginState reports
		// no folder asks LoginState again.
		if (CachedDataFolder == string.Empty || CachedDataFolder == null)
		{
			return GetFallbackPath();
		}

		return CachedDataFolder;
	}

	public static string GetLogFolder()
	{
		return GetLocalRootPath() + StringTable.Get(-2033493555);
	}

	public static string GetBackupFolder()
	{
		return GetLocalRootPath() + StringTable.Get(-2033493452);
	}

	public static string GetAssemblyVersion()
	{
		return Assembly.GetExecutingAssembly().GetName().Version.ToString();
	}

	public static string GetAssemblyDescription()
	{
		// Yields an empty string rather than null when the assembly has no
		// AssemblyDescriptionAttribute.
		return Assembly.GetExecutingAssembly()
			.GetCustomAttributes(typeof(AssemblyDescriptionAttribute), false)
			.OfType<AssemblyDescriptionAttribute>()
			.FirstOrDefault()?.Description ?? string.Empty;
	}
}
