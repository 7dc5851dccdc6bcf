internal sealed class ValueHolder : TypedValueBase2
{
    private int value;

    public ValueHolder() : base(1)
    {
    }

    /// <summary>
    /// Chains to the parameterless constructor so the kind code 1 is always passed to the base.
    /// </summary>
    public ValueHolder(int value) : this()
    {
        this.value = value;
    }
}
