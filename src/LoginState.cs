using Newtonsoft.Json;
using System;
using System.IO;
using System.Threading.Tasks;

/// <summary>
/// What the program keeps about this machine between runs: the data folder, whether the first
/// login is still ahead, the device ids and hash, and the newest app version seen. It is kept in a
/// small JSON file under the local root folder, apart from the data folder it names.
/// </summary>
internal sealed class LoginState
{
	private static LoginState instance;

	[JsonProperty("data_folder")]
	private string dataFolder;
	[JsonProperty("first_login")]
	private bool firstLogin = true;
	[JsonProperty("device_id")]
	private string deviceId;
	[JsonProperty("device_id_hash")]
	private string deviceIdHash;
	[JsonProperty("default_device_id")]
	private string defaultDeviceId;
	[JsonProperty("platform_version")]
	private string platformVersion;

	public static LoginState GetInstance()
	{
		if (instance == null)
		{
			string path = GetFilePath();
			instance = File.Exists(path) ? JsonConvert.DeserializeObject<LoginState>(File.ReadAllText(path)) ?? new LoginState() : new LoginState();
		}
		return instance;
	}

	public static LoginState getInstance()
	{
		return GetInstance();
	}

	private static string GetFilePath()
	{
		return Path.Combine(AppPaths.GetLocalRootPath(), "login_state.json");
	}

	private void Save()
	{
		string path = GetFilePath();
		Directory.CreateDirectory(Path.GetDirectoryName(path));
		File.WriteAllText(path, JsonConvert.SerializeObject(this));
	}

	public bool IsFirstLogin()
	{
		return firstLogin;
	}

	public void SetFirstLogin(bool value)
	{
		firstLogin = value;
		Save();
	}

	public string GetDataFolderPath()
	{
		return dataFolder;
	}

	public void SetDataFolder(string folder)
	{
		dataFolder = folder;
		Save();
	}

	public string GetDeviceHash()
	{
		return deviceIdHash;
	}

	public void setDeviceIdHash(string hash)
	{
		deviceIdHash = hash;
		Save();
	}

	public string getDeviceId()
	{
		return deviceId;
	}

	public void setDeviceId(string id)
	{
		deviceId = id;
		Save();
	}

	public string getDefaultDeviceId()
	{
		return defaultDeviceId;
	}

	public Task addDefaultDeviceId(string id)
	{
		defaultDeviceId = id;
		Save();
		return Task.CompletedTask;
	}

	public string GetPlatformVersion()
	{
		return platformVersion;
	}
}
