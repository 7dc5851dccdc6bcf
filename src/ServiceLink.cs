/*
 * Builds a link whose Url is the MD5 hex digest of a remote prefix, a fixed suffix and, in
 * between, either the current user ID or a code derived from a timestamp. The label is formatted
 * from that timestamp. Both factories return null when the remote version check fails, and
 * CreateLinkAsync also requires the device to be registered.
 */
using System;
using System.Threading.Tasks;

public sealed class ServiceLink
{
    public string Url = string.Empty;
    public string Label = string.Empty;
    public string DefaultLabel = StringTable.bti(-2033455906);

    public ServiceLink(string url, string label)
    {
        Url = url;
        Label = label;
    }

    public static async Task<ServiceLink> CreateLinkAsync()
    {
        // The registration check runs first, so an unregistered device returns null before the
        // version check runs.
        if (!await DeviceIdentifier.GetInstance().CheckRegisteredAsync())
            return null;

        if (!await AppHelpers.IsRemoteVersionMatchAsync())
            return null;

        string prefix = AppHelpers.InvokeRemoteMethod(null);
        string suffix = StringTable.bti(-2033455881);
        string userId = ServiceLocator2.GetLogger().GetCurrentUser().UserID;
        string url = CryptoHelper.ComputeMd5Hex(string.Concat(prefix, userId, suffix));
        string label = string.Format(StringTable.bti(-2033469112), DateHelper.GetAdjustedTimestamp());

        return new ServiceLink(url, label);
    }

    public static async Task<ServiceLink> CreateFallbackLinkAsync()
    {
        if (!await AppHelpers.IsRemoteVersionMatchAsync())
            return null;

        string prefix = AppHelpers.InvokeRemoteMethod(null);
        string suffix = StringTable.bti(-2033455881);
        int timestamp = DateHelper.GetAdjustedTimestamp();
        // The divisor lies between 1 and 17 for any int, so it is never zero. Example: timestamp
        // 100 gives 1 + 2 + 9 = 12, and integer division 100 / 12 = 8, so the code is 8.
        int code = (int)Math.Floor((double)(timestamp / (timestamp % 3 + timestamp % 7 + 9) % 1000000));

        return new ServiceLink(CryptoHelper.ComputeMd5Hex(prefix + code.ToString() + suffix), string.Format(StringTable.bti(-2033469112), timestamp));
    }
}
