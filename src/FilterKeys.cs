/// <summary>
/// The bookshelf filters; ShelfViewModel.ApplyFilter matches the key, and the filter menu shows
/// each localized.
/// </summary>
public static class FilterKeys
{
    public static string All = "All";
    public static string Expired = "Expired";
    public static string NotExpired = "NotExpired";
    public static string Active = "Active";
    public static string Inactive = "Inactive";
    public static string Favorite = "Favorite";
    public static string NeedUpdate = "NeedUpdate";
    public static string Available = "Available";
    public static string Downloaded = "Downloaded";
    public static string NotDownloaded = "NotDownloaded";
}
