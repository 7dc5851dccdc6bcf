/// <summary>
/// Exposes two settable configuration key names read from the string table.
/// </summary>
public static class ConfigKeys2
{
    public static string PrimaryKey = StringTable.bti(-2033460165);
    public static string SecondaryKey = StringTable.bti(-2033460180);
}
