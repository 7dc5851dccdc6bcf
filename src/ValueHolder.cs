/// <summary>
/// Stores one int behind TypedValueBase2's untyped raw-value interface. Apply overwrites this
/// instance with another value's tag and converted raw value, then returns this.
/// </summary>
internal sealed class ValueHolder : TypedValueBase2
{
    private int value;

    public ValueHolder() : base(1)
    {
    }

    public ValueHolder(int value) : this()
    {
        this.value = value;
    }

    public int GetValue()
    {
        return value;
    }

    public override object GetRawValue()
    {
        return value;
    }

    public override void SetRawValue(object newValue)
    {
        // Convert.ToInt32 rounds fractional input to even, so 2.5 becomes 2 and 3.5 becomes 4.
        value = System.Convert.ToInt32(newValue);
    }

    public override TypedValueBase2 Apply(TypedValueBase2 other)
    {
        SetTag(other.GetTag());
        SetRawValue(other.GetRawValue());
        return this;
    }

    public override TypedValueBase2 Copy()
    {
        return (TypedValueBase2)MemberwiseClone();
    }
}
