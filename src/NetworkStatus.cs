/// <summary>
/// Asks wininet's InternetGetConnectedState whether the machine reports a connection, discards the
/// description flags and returns only the yes/no result.
/// </summary>
public sealed class NetworkStatus {
    [System.Runtime.InteropServices.DllImport("wininet.dll", EntryPoint = "InternetGetConnectedState")]
    private static extern bool InternetGetConnectedState(out int description, int reservedValue);

    public static bool IsInternetConnected() {
        int description;
        return InternetGetConnectedState(out description, 0);
    }
}
