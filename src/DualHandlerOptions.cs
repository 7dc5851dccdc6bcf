/// <summary>
/// An immutable holder for an enabled flag and two BigKey values. The constructor rejects a null
/// primary or secondary key with ArgumentNullException, so both getters always return non-null
/// keys.
/// </summary>
internal sealed class DualHandlerOptions
{
    private readonly bool enabled;
    private readonly BigKey primary;
    private readonly BigKey secondary;

    public DualHandlerOptions(bool enabled, BigKey primary, BigKey secondary)
    {
        if (primary == null)
        {
            throw new System.ArgumentNullException(StringTable.bti(-2033478111));
        }

        if (secondary == null)
        {
            throw new System.ArgumentNullException(StringTable.bti(-2033478121));
        }

        this.enabled = enabled;
        this.primary = primary;
        this.secondary = secondary;
    }

    public bool GetEnabled()
    {
        return this.enabled;
    }

    public BigKey GetPrimary()
    {
        return this.primary;
    }

    public BigKey GetSecondary()
    {
        return this.secondary;
    }
}
