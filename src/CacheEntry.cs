/// <summary>
/// Holds a flag byte, a count and a session, all private and without accessors.
/// </summary>
internal sealed class CacheEntry
{
    private byte flag;

    private int count;

    private SessionBase session;

    public CacheEntry() { }
}
