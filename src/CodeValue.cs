/// <summary>
/// Wraps a single int in a value type that cannot change once constructed.
/// </summary>
[CustomMarker]
internal struct CodeValue
{
    public readonly int Value;

    public CodeValue(int value)
    {
        Value = value;
    }
}
