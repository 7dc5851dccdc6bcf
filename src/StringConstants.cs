/// <summary>
/// Exposes six setting strings. Each is resolved from the string table once, when the class is
/// first used.
/// </summary>
public static class StringConstants
{
    public static string Setting1 = StringTable.bti(-2033471560);
    public static string Setting2 = StringTable.bti(-2033474390);
    public static string Setting3 = StringTable.bti(-2033468851);
    public static string Setting4 = StringTable.bti(-2033471802);
    public static string Setting5 = StringTable.bti(-2033468555);
    public static string Setting6 = StringTable.bti(-2033468789);
}
