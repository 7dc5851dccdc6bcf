/// <summary>
/// GetDisplayName returns Name when set, otherwise a label built from PackName and PercentH, such
/// as "A - High 40%".
/// </summary>
public sealed class PackInfo
{
    public string Name;

    public PackInfo() { }
    public int PackIndex { get; set; }

    public string PackName { get; set; }

    public int PercentH { get; set; }

    public int Position { get; set; }

    public string GetDisplayName()
    {
        if (Name != null)
            return Name;

        return PackName + " - High " + PercentH + "%";
    }
}
