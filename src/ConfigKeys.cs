/// <summary>
/// Holds six setting names, looked up from StringTable when the class is first used. The fields are
/// public and not read-only, so any code can reassign them.
/// </summary>
public static class ConfigKeys
{
	public static string SettingName1 = StringTable.bti(-2033460165);

	public static string SettingName2 = StringTable.bti(-2033460208);

	public static string SettingName3 = StringTable.bti(-2033460222);

	public static string SettingName4 = StringTable.bti(-2033460105);

	public static string SettingName5 = StringTable.bti(-2033460135);

	public static string SettingName6 = StringTable.bti(-2033460156);
}
