/// <summary>
/// Holds a public, reassignable static array of seven key-name strings.
/// </summary>
internal static class ResourceKeys
{
    public static string[] KeyNames = new string[] { "", "", "", "", "", "", "" };
}
