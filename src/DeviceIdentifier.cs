/*
 * Supplies the device's identifiers: a WMI hardware UUID read when the singleton is built, a
 * static cached id from the baseboard serial with a LoginState fallback and an MD5 hash written
 * back, and the MAC address of the fastest network interface. RegisterDeviceAsync stores that MAC
 * as LoginState's default id only when none exists, and CheckRegisteredAsync runs it once per
 * instance.
 */
using System;
using System.Management;
using System.Net.NetworkInformation;
using System.Threading.Tasks;

public sealed class DeviceIdentifier
{
    private static DeviceIdentifier _instance = null;
    private string deviceId;
    /// <summary>
    /// Set by the constructor to the hardware UUID; later changed only through StoredId(string).
    /// </summary>
    private string deviceHashValue;
    private bool isDeviceRegistrationChecked;
    private String macAddres = String.Empty;
    /// <summary>
    /// Static, so one value serves every instance; empty means not yet computed, see ResetCachedId.
    /// </summary>
    private static string cachedDeviceId = string.Empty;

    private DeviceIdentifier()
    {
        StoredId(deviceId = ReadHardwareUuid());
    }

    public static DeviceIdentifier GetInstance()
    {
        if (_instance == null)
        {
            _instance = new DeviceIdentifier();
        }
        return _instance;
    }

    public String GetHardwareUuid()
    {
        return deviceId;
    }

    public String StoredId()
    {
        return deviceHashValue;
    }

    public void StoredId(String value)
    {
        this.deviceHashValue = value;
    }
    
    /// <summary>
    /// Returns the first non-null instance of the named WMI class, or null when it has none.
    /// </summary>
    private static ManagementObject getMngObj(string key)
    {
        var managClass = new ManagementClass(key);
        foreach (ManagementObject managObj in managClass.GetInstances())
            if (managObj != null)
                return managObj;
        return null;
    }

    public static string ReadHardwareUuid()
    {
        try
        {
            ManagementObject managementObj = getMngObj("Win32_computersystemproduct");
            if (managementObj == null) return string.Empty;
            String versionStr = managementObj["UUID"] as string;

            return versionStr;
        }
        catch (Exception)
        {
            return string.Empty;
        }
    }

    private static async Task<string> generateHashValue2() 
    {
        try 
        {
            ManagementClass mc = new ManagementClass("Win32_BaseBoard");
            ManagementObjectCollection moc = mc.GetInstances();
            foreach (var mo in moc)
            {
                // Returns the serial of the first baseboard instance; any failure, including a
                // null serial, ends in null.
                return mo.Properties["SerialNumber"].Value.ToString(); 
            }
        }
        catch
        {
        }
        return null;
    }

    public static async Task<string> GetCachedIdAsync()
    {
        if (string.IsNullOrEmpty(cachedDeviceId))
        {
            var loginState = LoginState.getInstance();
            try
            {
                for (var i = 0; string.IsNullOrEmpty(cachedDeviceId) && i < 3; ++i)
                {
                    cachedDeviceId = await generateHashValue2();
                }
                if (string.IsNullOrEmpty(cachedDeviceId))
                {
                    // The fallback reuses the id already kept in LoginState, or else a new GUID,
                    // and stores it through setDeviceId.
                    string id = getBackUpOrGenerateDeviceId();
                    cachedDeviceId = id;
                    loginState.setDeviceId(id);
                }
            }
            catch
            {
                string id = getBackUpOrGenerateDeviceId();
                cachedDeviceId = id;
                loginState.setDeviceId(id);
            }
            // Runs only when the cache was empty on entry, so the hash is refreshed only on first
            // use or after ResetCachedId.
            loginState.setDeviceIdHash(CryptoHelper.ComputeMd5Hex(cachedDeviceId));
        }
        return cachedDeviceId;
    }

    public static void ResetCachedId()
    {
        cachedDeviceId = string.Empty;
    }

    private static string getBackUpOrGenerateDeviceId()
    {
        string deviceId = LoginState.getInstance().getDeviceId();
        if (deviceId == null || deviceId == string.Empty)
        {
            deviceId = Guid.NewGuid().ToString();
        }
        return deviceId;
    }

    public async Task<bool> CheckRegisteredAsync()
    {
        if (isDeviceRegistrationChecked)
        {
            return true;
        }

        bool registered = await RegisterDeviceAsync();
        isDeviceRegistrationChecked = true;

        // The first call returns true when registration added nothing and false when it stored a
        // new id; every later call returns true.
        return !registered;
    }

    public async Task<bool> RegisterDeviceAsync()
    {
        ServiceLocator2.GetLogger();

        string storedId = DeviceIdentifier.GetInstance().GetStoredId();
        // Any stored default id, even an empty string, means no registration is done.
        if (storedId != null)
        {
            return false;
        }

        storedId = GetMacAddress();
        if (string.IsNullOrEmpty(storedId))
        {
            return false;
        }

        await LoginState.getInstance().addDefaultDeviceId(storedId);
        return true;
    }

    public string GetMacAddress()
    {
        if (string.IsNullOrEmpty(macAddres))
        {
            string physicalAddress;
            long speed = -1;

            foreach (NetworkInterface n in NetworkInterface.GetAllNetworkInterfaces())
            {
                AppHelpers.LogMessage(
                    "NetworkInterface Mac Address " +
                    n.GetPhysicalAddress()?.ToString() +
                    " Type: " + n.NetworkInterfaceType.ToString());

                physicalAddress = n.GetPhysicalAddress().ToString();

                // Keeps the interface with the highest Speed whose address has at least 12
                // characters; ties keep the earlier one. For example, speeds 100000000 then
                // 1000000000, both with valid addresses, select the second.
                if (n.Speed > speed && !String.IsNullOrEmpty(physicalAddress) && physicalAddress.Length >= 12)
                {
                    AppHelpers.LogMessage("NetworkInterface Available Mac Address: " +
                            n.Speed.ToString() + " NetworkInterface Selected Mac Address " +
                            physicalAddress);

                    speed = n.Speed;
                    macAddres = physicalAddress;
                }
            }
        }
        // Cached until ResetMacAddress; if no interface qualified it stays empty and the scan
        // repeats on the next call.
        return macAddres;
    }

    public void ResetMacAddress()
    {
        macAddres = String.Empty;
    }

    public string GetStoredId()
    {
        // Reads LoginState, unlike StoredId(), which returns the in-memory value.
        return LoginState.getInstance().getDefaultDeviceId();
    }
}
