/// <summary>
/// Mutable value pair of integer X and Y positions, copied on assignment.
/// </summary>
internal struct Coordinates
{
    public int X;
    public int Y;
}
