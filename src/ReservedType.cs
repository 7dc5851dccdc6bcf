/// <summary>
/// An empty class that has only a public parameterless constructor.
/// </summary>
internal sealed class ReservedType
{
    public ReservedType() { }
}
