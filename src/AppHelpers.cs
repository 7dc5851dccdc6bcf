/*
 * Static helpers used across the app: a registry identifier, AES encryption of strings with
 * MD5-derived keys, tolerant parsing of numbers and dates, file and folder copying, window and
 * menu tweaks, and checks of runtime and app versions. The string ciphers get their key from
 * ComputeMd5Hash. EncryptContentAsync builds its password from the cached device id plus either a
 * stored id or the registry identifier that EnsureRegistryId writes. Most methods return a
 * fallback value (null, an empty string, default DateTime or "{}") instead of throwing. The
 * version checks, ParseInt and DownloadPagesAsync can still throw on malformed text.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.IO.IsolatedStorage;
using System.Linq;
using System.Net.NetworkInformation;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Microsoft.Web.WebView2.Core;
using Microsoft.Win32;
using Graphics = System.Drawing.Graphics;

public static partial class AppHelpers
{
    /// <summary>
    /// Win32 call used by SetWindowProtected; an affinity of 0 clears the window's display
    /// affinity.
    /// </summary>
    [DllImport("user32.dll", EntryPoint = "SetWindowDisplayAffinity")]
    public static extern uint SetWindowDisplayAffinity(IntPtr hwnd, uint affinity);

    /// <summary>
    /// Used both as the HKCU subkey path and as the name of the value inside that key which holds
    /// the generated identifier.
    /// </summary>
    private static string SyncMapRegistryKey = "Software\\SELNENOR\\The 1 Book\\";

    /// <summary>
    /// One generator shared by all callers; NextRandomIndex locks on it before drawing bytes.
    /// </summary>
    private static readonly RandomNumberGenerator random = RandomNumberGenerator.Create();

    public static void LogMessage(string text)
    {
        
    }

    public static bool IsNetworkAvailable()
    {
        return NetworkInterface.GetIsNetworkAvailable();
    }

    public static string InvokeRemoteMethod(string variable)
    {
        // Passes the resource stream, a fixed literal and the argument wrapped in a one-element
        // array to Execute, then casts the returned object to string.
        return (string)ServiceBootstrap.CreateService().Execute(ServiceBootstrap.GetResourceStream(), "-VR<28OuL#", new object[1] { variable });
    }

    public static string GetMachineName()
    {
        return Environment.MachineName;
    }

    public static bool Is64BitProcess()
    {
        return Environment.Is64BitProcess;
    }

    public static string ComputeMd5Hash(string mapData)
    {
        // Hashes the ASCII bytes, so non-ASCII characters become '?' first. The 16-byte digest
        // comes out as 32 uppercase hex digits with the hyphens removed.
        return BitConverter.ToString(MD5.Create().ComputeHash(Encoding.ASCII.GetBytes(mapData))).Replace("-", string.Empty);
    }

    public static void EnsureRegistryId()
    {
        // The value is read under the same name as the key path. A new one is written only when
        // that read returns null, so an existing string identifier is kept.
        string text = ReadRegistryValue(SyncMapRegistryKey);
        if (text == null)
        {
            text = GenerateIdentifier(8);
            // CreateSubKey opens the key if it already exists, so this also works when the key is
            // there but the value is missing.
            RegistryKey registryKey = Registry.CurrentUser.CreateSubKey(SyncMapRegistryKey);
            registryKey.SetValue(SyncMapRegistryKey, text);
            registryKey.Close();
        }
    }

    /// <summary>
    /// Builds an identifier of i characters, each picked on its own from the fixed alphabet literal
    /// by NextRandomIndex; an i of 0 gives an empty string.
    /// </summary>
    public static string GenerateIdentifier(int i)
    {
        return new string((from s in Enumerable.Repeat("L#D-85", i)
                           select s[NextRandomIndex(s.Length)]).ToArray());
    }

    private static int NextRandomIndex(int count)
    {
        byte[] buffer = new byte[4];
        lock (random)
        {
            random.GetBytes(buffer);
        }

        // Maps a random 32-bit value into 0..count-1 by remainder; a count of 0 makes the
        // remainder throw.
        return (int)(BitConverter.ToUInt32(buffer, 0) % (uint)count);
    }

    public static string ReadRegistryValue(string variable)
    {
        // Returns null when the key is missing, the value is absent, or the value is not a string
        // (the failed cast is caught).
        RegistryKey registryKey = Registry.CurrentUser.OpenSubKey(SyncMapRegistryKey);
        if (registryKey == null)
        {
            return null;
        }

        try
        {
            return (string)registryKey.GetValue(variable);
        }
        catch (Exception)
        {
            return null;
        }
    }

    public static string EncryptString(string strInfo, string strPassword)
    {
        // The 32-character hex digest is used as UTF-8 text, which gives a 32-byte AES-256 key.
        string strEncrKey = ComputeMd5Hash(strPassword);
        try
        {
            // Fixed IV that DecryptString uses as well; the two methods must stay in step or
            // earlier ciphertext can no longer be read.
            byte[] IV = new byte[16];
            using (Aes aes = Aes.Create())
            {
                aes.Key = Encoding.UTF8.GetBytes(strEncrKey);
                aes.IV = IV;
                ICryptoTransform encryptor = aes.CreateEncryptor(aes.Key, aes.IV);
                using MemoryStream msEncrypt = new MemoryStream();
                using CryptoStream csEncrypt = new CryptoStream(msEncrypt, encryptor, CryptoStreamMode.Write);
                // Disposing the writer also disposes the CryptoStream, which writes the final
                // padded block. ToArray must run after this block or the output is cut short;
                // MemoryStream.ToArray still works once the stream is closed.
                using (StreamWriter swEncrypt = new StreamWriter(csEncrypt))
                {
                    swEncrypt.Write(strInfo);
                }

                byte[] array = msEncrypt.ToArray();
                return Convert.ToBase64String(array);
            }
        }
        catch (Exception)
        {
            // Any failure gives an empty string instead of an exception.
            return string.Empty;
        }
    }

    internal static bool HasValue(string A_0)
    {
        // The literal text "null" is treated the same as a null reference.
        if (A_0 == "null" || A_0 == null)
        {
            return false;
        }

        return true;
    }

    internal static int ParseInt(string A_0)
    {
        if (A_0 == null)
        {
            // Null maps to -1. Other text goes to Convert.ToInt32, which throws on non-numeric or
            // out-of-range input.
            return -1;
        }

        return Convert.ToInt32(A_0);
    }

    internal static double ParseDouble(string A_0)
    {
        if (A_0 == null)
        {
            return 0.0;
        }

        // Parses with the current culture; a failed parse leaves result at 0, so "abc" returns 0.
        double.TryParse(A_0, out var result);
        // Parsed values such as NaN or infinity are also turned into 0.
        if (double.IsNaN(result) || double.IsInfinity(result))
        {
            return 0.0;
        }

        return result;
    }

    internal static int ParseIntOrZero(string A_0)
    {
        if (A_0 == null)
        {
            return 0;
        }

        // A failed or overflowing parse leaves result at 0; for example, "12x" returns 0.
        int.TryParse(A_0, out var result);
        if (double.IsNaN(result) || double.IsInfinity(result))
        {
            return 0;
        }

        return result;
    }

    public static string DecryptString(string strInfo, string strPassword)
    {
        string strEncrKey = ComputeMd5Hash(strPassword);
        try
        {
            byte[] IV = new byte[16];
            // Invalid Base64, a wrong password or bad padding throws and is caught. The caller
            // then gets an empty string, the same as for an encrypted empty string.
            byte[] buffer = Convert.FromBase64String(strInfo);
            using (Aes aes = Aes.Create())
            {
                // The key and IV must be derived exactly as in EncryptString.
                aes.Key = Encoding.UTF8.GetBytes(strEncrKey);
                aes.IV = IV;
                ICryptoTransform decryptor = aes.CreateDecryptor(aes.Key, aes.IV);
                using MemoryStream msDecrypt = new MemoryStream(buffer);
                using CryptoStream csDecrypt = new CryptoStream(msDecrypt, decryptor, CryptoStreamMode.Read);
                using StreamReader srDecrypt = new StreamReader(csDecrypt);
                return srDecrypt.ReadToEnd();
            }
        }
        catch (Exception)
        {
            return string.Empty;
        }
    }

    public static string FormatDate(DateTime input, string format)
    {
        // A null format returns null instead of using a default format.
        if (format == null)
        {
            return null;
        }

        try
        {
            // The invariant culture keeps month names and separators the same on every machine. An
            // invalid format string throws FormatException, which is caught below.
            return input.ToString(format, CultureInfo.InvariantCulture);
        }
        catch (Exception ex)
        {
            LogMessage("formatDateTime: " + ex.StackTrace);
            return null;
        }
    }

    public static DateTime ParseDateAuto(string input)
    {
        try
        {
            // Day-first form dd-MM-yyyy followed by a space and an eight-character time. The
            // pattern is not anchored, so it also matches inside longer text, and ParseDateExact
            // may then still reject the whole input.
            string pattern = "(?<day>0[1-9]|[12][0-9]|3[01])-(?<month>0[1-9]|1[0-2])-(?<year>\\d{4})( (?<time>[0-9:]{8}))";
            if (Regex.Matches(input, pattern).Count > 0)
            {
                return ParseDateExact(input, "dd-MM-yyyy HH:mm:ss");
            }

            // Year-first form yyyy-MM-dd with a time, tried only if the day-first pattern found no
            // match.
            pattern = "(?<year>\\d{4})-(?<month>0[1-9]|1[0-2])-(?<day>0[1-9]|[12][0-9]|3[01])( (?<time>[0-9:]{8}))";
            if (Regex.Matches(input, pattern).Count > 0)
            {
                return ParseDateExact(input, "yyyy-MM-dd HH:mm:ss");
            }
        }
        catch
        {
            // Reached when Regex throws, for example on null input; control then falls through to
            // the default result.
            LogMessage("parseDate: " + input);
        }

        // With a null format ParseDateExact returns default(DateTime), so unrecognized text yields
        // DateTime.MinValue.
        return ParseDateExact(input, null);
    }

    public static DateTime ParseDateExact(string input, string format)
    {
        DateTime result = default(DateTime);
        // Null or empty text, the literal "null", or a null format skip parsing and return
        // default(DateTime).
        if (input != null && format != null && input != string.Empty && input != "null")
        {
            try
            {
                // ParseExact requires the whole input to match the format; a mismatch is logged
                // and default(DateTime) is returned.
                result = DateTime.ParseExact(input, format, CultureInfo.InvariantCulture);
            }
            catch (FormatException)
            {
                LogMessage("Invalid date format: Machine is using " + format + ", but the database is using " + input);
            }
        }

        return result;
    }

    public static int CompareDates(DateTime d1, DateTime d2)
    {
        // Dates are compared through their current-culture default text, so values that differ
        // only below the shown precision, such as milliseconds, count as equal.
        if (d1.ToString() == d2.ToString())
        {
            return 0;
        }

        if (d1.ToString() == string.Empty && d2.ToString() != string.Empty)
        {
            return -1;
        }

        if (d1.ToString() != string.Empty && d2.ToString() == string.Empty)
        {
            return 1;
        }

        // All other cases are ordered by ticks.
        return DateTime.Compare(d1, d2);
    }

    public static void SetMenuIcon(this MenuItem MI, string text)
    {
        // Header.ToString() throws if the header is null. The checked image appears only on an
        // item whose header text equals text exactly; other items lose their icon.
        if (MI.Header.ToString().Equals(text))
        {
            // Each call builds a new Image, because a WPF element can have only one logical parent
            // and so cannot serve as the icon of several items.
            MI.Icon = new Image
            {
                Width = 15.0,
                Height = 15.0,
                Source = new BitmapImage(new Uri("/AlvaTix;component/Assets/Icon/checked.png", UriKind.Relative))
            };
        }
        else
        {
            MI.Icon = null;
        }
    }

    public static string ReadIsolatedStorageFile(string fileName)
    {
        LogMessage("Loading setting file: " + fileName);
        // Returned when the file is missing or reading it fails.
        string result = "{}";
        try
        {
            using IsolatedStorageFile isolatedStorage = IsolatedStorageFile.GetUserStoreForApplication();
            if (isolatedStorage.FileExists(fileName))
            {
                using StreamReader reader = new StreamReader(new IsolatedStorageFileStream(fileName, FileMode.Open, isolatedStorage));
                result = reader.ReadToEnd();
            }
        }
        catch (Exception ex)
        {
            LogMessage("Exception: " + ex.Message);
        }

        // An empty file becomes the text "null", which is distinct from the "{}" returned for a
        // missing file.
        if (string.IsNullOrEmpty(result))
        {
            result = "null";
        }

        return result;
    }

    public static void SetWindowProtected(bool value, Window o)
    {
        // Handle is IntPtr.Zero until the window's source exists, so call this only after the
        // window's handle has been created.
        IntPtr hwnd = new WindowInteropHelper(o).Handle;
        // Protection is requested only outside debug builds; in every other case the affinity is
        // cleared.
        if (value && !AppPaths.IsDebugBuild)
        {
            SetWindowDisplayAffinity(hwnd, 1u);
        }
        else
        {
            SetWindowDisplayAffinity(hwnd, 0u);
        }
    }

    public static void ConvertToPixels(double x, double y, out int Px, out int Py)
    {
        using Graphics graphics = Graphics.FromHwnd(IntPtr.Zero);
        // Treats x and y as points (1/72 inch). At 96 DPI, 72 points give 96 pixels and 10 points
        // give 13 after truncation.
        Px = (int)(graphics.DpiX * x / 72.0);
        Py = (int)(graphics.DpiY * y / 72.0);
    }

    public static void CopyDirectory(DirectoryInfo src, DirectoryInfo target)
    {
        // The target is created on demand, so the recursive call also works for subfolders that
        // don't exist yet.
        if (!target.Exists)
        {
            target.Create();
        }

        try
        {
            FileInfo[] files = src.GetFiles();
            foreach (FileInfo fileInfo in files)
            {
                // A failure on one file is skipped, so a locked or unreadable file doesn't stop
                // the remaining copies.
                try
                {
                    fileInfo.CopyTo(Path.Combine(target.FullName, fileInfo.Name), overwrite: true);
                }
                catch
                {
                }
            }
        }
        catch (Exception ex)
        {
            // Only a failure to list the files gets here, since per-file errors are swallowed
            // above.
            MessageBox.Show(ex.Message);
        }

        // This is outside the try, so a failure to list subdirectories propagates to the caller.
        DirectoryInfo[] directories = src.GetDirectories();
        foreach (DirectoryInfo directoryInfo in directories)
        {
            string destinationDir = Path.Combine(target.FullName, directoryInfo.Name);
            CopyDirectory(directoryInfo, new DirectoryInfo(destinationDir));
        }
    }

    /// <summary>
    /// T has no DependencyObject constraint: a constraint on a WPF type makes loading AppHelpers
    /// itself need WPF, which the non-UI code using this class runs without.
    /// </summary>
    public static IEnumerable<T> FindDescendants<T>(DependencyObject depObj)
    {
        if (depObj != null)
        {
            // Depth-first and pre-order: each matching child is yielded before its own
            // descendants, and siblings come in index order.
            for (int i = 0; i < VisualTreeHelper.GetChildrenCount(depObj); i++)
            {
                DependencyObject child = VisualTreeHelper.GetChild(depObj, i);
                if (child != null && child is T)
                {
                    // The cast goes through object because T has no constraint.
                    yield return (T)(object)child;
                }

                foreach (T childOfChild in FindDescendants<T>(child))
                {
                    yield return childOfChild;
                }
            }
        }
    }

    public static void ChangeInstallPath(string folder, List<string> folders)
    {
        // Reads the old data folder before CachedDataFolder is replaced; reversing these two lines
        // would copy the folder onto itself.
        UpdatePath(AppPaths.GetDataFolder(), folder, folders);
        AppPaths.CachedDataFolder = folder;
        LoginState.GetInstance().SetDataFolder(folder);
    }

    private static void UpdatePath(string originPath, string destPath, List<string> folders)
    {
        // Only destPath gets a trailing backslash; originPath is replaced as given. For example,
        // origin "C:\Data\" and destination "D:\New" map "C:\Data\Books\a.txt" to
        // "D:\New\Books\a.txt".
        if (!destPath.EndsWith("\\"))
        {
            destPath += "\\";
        }

        DirectoryInfo directoryInfo = new DirectoryInfo(originPath);
        DirectoryInfo[] directories = directoryInfo.GetDirectories();
        DirectoryInfo directoryInfo4;
        // For each requested name, three passes run over the top-level folders whose full path
        // contains it: recreate the directory tree, copy every file with overwrite, then empty the
        // source folder.
        foreach (string folder in folders)
        {
            DirectoryInfo[] array = directories;
            foreach (DirectoryInfo directoryInfo2 in array)
            {
                // This is a substring match on the full path, so one name can select several
                // folders, or all of them if the name also occurs in originPath.
                if (directoryInfo2.FullName.Contains(folder))
                {
                    Directory.CreateDirectory(directoryInfo2.FullName.Replace(originPath, destPath));
                    // GetSubdirectories skips subfolders it may not read, so they don't abort the
                    // tree copy.
                    foreach (string folderPathInner in GetSubdirectories(directoryInfo2.FullName, "*", SearchOption.AllDirectories))
                    {
                        Directory.CreateDirectory(folderPathInner.Replace(originPath, destPath));
                    }
                }
            }

            array = directories;
            foreach (DirectoryInfo directoryInfo2 in array)
            {
                if (directoryInfo2.FullName.Contains(folder))
                {
                    string[] files = Directory.GetFiles(directoryInfo2.FullName, "*", SearchOption.AllDirectories);
                    foreach (string text in files)
                    {
                        // The target directories were created in the first pass, so File.Copy does
                        // not fail on missing folders.
                        File.Copy(text, text.Replace(originPath, destPath), overwrite: true);
                    }
                }
            }

            array = directories;
            foreach (DirectoryInfo directoryInfo2 in array)
            {
                if (!directoryInfo2.FullName.Contains(folder))
                {
                    continue;
                }

                // The matched folder itself remains, emptied of its files and subfolders.
                directoryInfo4 = new DirectoryInfo(directoryInfo2.FullName);
                FileInfo[] files2 = directoryInfo4.GetFiles();
                foreach (FileInfo fileInfo in files2)
                {
                    fileInfo.Delete();
                }

                DirectoryInfo[] directories2 = directoryInfo4.GetDirectories();
                foreach (DirectoryInfo dir in directories2)
                {
                    dir.Delete(recursive: true);
                }
            }
        }
    }

    public static List<string> GetSubdirectories(string path, string searchPattern, SearchOption searchOption)
    {
        // Top-level listing goes straight to Directory.GetDirectories, whose exceptions are not
        // caught.
        if (searchOption == SearchOption.TopDirectoryOnly)
        {
            return Directory.GetDirectories(path, searchPattern).ToList();
        }

        List<string> list = new List<string>(GetDirectoriesNoException(path, searchPattern));
        // The list grows while it is walked, giving a breadth-first listing of every reachable
        // subfolder; i is checked against the current Count, so newly added entries are visited
        // too.
        for (int i = 0; i < list.Count; i++)
        {
            list.AddRange(GetDirectoriesNoException(list[i], searchPattern));
        }

        return list;
    }

    private static List<string> GetDirectoriesNoException(string path, string searchPattern)
    {
        try
        {
            return Directory.GetDirectories(path, searchPattern).ToList();
        }
        catch (UnauthorizedAccessException)
        {
            // A folder that may not be read adds nothing; other exceptions still propagate.
            return new List<string>();
        }
    }

    public static bool IsNewerThanCurrent(string userVersion)
    {
        // Unparseable text returns false. For example, "2.1" against a current "2.0.5" returns
        // true.
        if (Version.TryParse(userVersion, out Version version) && version.CompareTo(new Version(AppPaths.VersionString)) > 0)
        {
            return true;
        }

        return false;
    }

    public static bool IsSoftwareInstalled()
    {
        // Fixed update-client key under the 32-bit registry view; if it is missing the method
        // returns false.
        string text = "Software\\WOW6432Node\\Microsoft\\EdgeUpdate\\Clients\\{2CD8A007-E189-409D-A2C8-9AF4EF3C72AA}";
        using (RegistryKey registryKey = Registry.LocalMachine.OpenSubKey(text))
        {
            if (registryKey == null)
            {
                return false;
            }

            // Only subkeys whose names are GUIDs are examined.
            var subKeyNames = registryKey.GetSubKeyNames().Where(IsClientSubKey);
            foreach (string subkey in subKeyNames)
            {
                using RegistryKey registryKey2 = Registry.LocalMachine.OpenSubKey(text + "\\" + subkey);
                // Reads the "pv" value; subkeys without it are skipped.
                string text2 = registryKey2.GetValue("pv")?.ToString();
                string text3 = text2;
                if (string.IsNullOrEmpty(text3))
                {
                    continue;
                }

                // The pattern depends on whether the OS is 64-bit, and a match on any subkey
                // returns true at once.
                if (Environment.Is64BitOperatingSystem)
                {
                    // Any value that begins with four dot-separated numbers matches, because the
                    // first alternative \d+ already covers the second.
                    if (Regex.IsMatch(text3, "^\\d+\\.\\d+\\.(\\d+|[5]\\d+)\\.\\d+"))
                    {
                        return true;
                    }
                }
                else if (Regex.IsMatch(text3, "^\\d+\\.\\d+\\.([0-4]\\d+|[58delay00-9]\\d+)\\.\\d+$"))
                {
                    return true;
                }
            }
        }

        return false;
    }

    /// <summary>
    /// The client keys under the update key are named by their GUID.
    /// </summary>
    private static bool IsClientSubKey(string name)
    {
        return Guid.TryParse(name, out _);
    }

    public static bool IsUpToDate()
    {
        LoginState loginState = LoginState.GetInstance();
        string latestVersion = loginState.GetPlatformVersion();
        // When no platform version is known, the app counts as not up to date.
        if (loginState == null || latestVersion == null || latestVersion.IsEmpty())
        {
            return false;
        }

        // The Version constructor throws on malformed text, so a bad stored version raises an
        // exception here.
        Version value = new Version(latestVersion);
        Version value2 = new Version(AppPaths.VersionString);
        // Up to date when the current version is equal or newer; for example, current 2.1.0
        // against latest 2.0.5 returns true.
        int num = value2.CompareTo(value);
        if (num < 0)
        {
            return false;
        }

        return true;
    }

    public static bool IsWebView2Installed()
    {
        string availableBrowserVersionString;
        try
        {
            // Throws WebView2RuntimeNotFoundException when no runtime is present.
            availableBrowserVersionString = CoreWebView2Environment.GetAvailableBrowserVersionString();
        }
        catch (WebView2RuntimeNotFoundException)
        {
            return false;
        }

        // Checks against a fixed minimum version; an older runtime also returns false.
        if (availableBrowserVersionString != null && CoreWebView2Environment.CompareBrowserVersions(availableBrowserVersionString, "93.0.961.38") >= 0)
        {
            Console.WriteLine("WebView2 Runtime successfully detected");
            return true;
        }

        Console.WriteLine("Current WebView2 Runtime version is out of date, installing WebView2 Runtime");
        return false;
    }

    public static async Task DownloadPagesAsync(string pageArgument)
    {
        if (pageArgument == null)
        {
            return;
        }

        // Non-numeric text makes int.Parse throw.
        int num = int.Parse(pageArgument);
        int num2 = int.Parse(DateHelper.GetUnixTimestampString());
        if (num == 0)
        {
            // A zero argument is replaced by the current timestamp, so bookId becomes 0.
            num = num2;
        }

        // Otherwise the id is the argument's offset from the timestamp DateHelper returns; for
        // example, 500 with a timestamp of 400 gives 100.
        int bookId = num - num2;
        await ServiceLocator2.GetLogger().CopyBookAsync(bookId);
    }

    public static async Task<bool> IsRemoteVersionMatchAsync()
    {
        string storedHash = LoginState.GetInstance().GetDeviceHash();
        string hash = CryptoHelper.ComputeMd5Hex(await DeviceIdentifier.GetCachedIdAsync());
        // Returns false only when a non-empty computed hash differs from the stored one; an empty
        // hash counts as a match.
        if (!string.IsNullOrEmpty(hash) && !hash.Equals(storedHash))
        {
            return false;
        }

        return true;
    }

    public static async Task<string> EncryptContentAsync(string input)
    {
        // Blocks on the async id lookup. The method contains no await, so it completes
        // synchronously.
        string initStr = CryptoHelper.ComputeMd5Hex(DeviceIdentifier.GetCachedIdAsync().GetAwaiter().GetResult());
        string key = DeviceIdentifier.GetInstance().GetStoredId();
        string key2;
        // Password order: the hash with the stored id appended, else the hash with the registry
        // identifier appended, else the hash alone.
        if (key != null && !key.IsEmpty())
        {
            key2 = CryptoHelper.ComputeMd5Hex(initStr + key);
        }
        else
        {
            string rValue = ReadRegistryValue(SyncMapRegistryKey);
            key2 = ((!string.IsNullOrEmpty(rValue)) ? CryptoHelper.ComputeMd5Hex(initStr + rValue) : CryptoHelper.ComputeMd5Hex(initStr));
        }

        // The input is decrypted, not encrypted, with that password; a failure gives an empty
        // string.
        return DecryptString(input, key2);
    }
}
