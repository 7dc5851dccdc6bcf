/// <summary>
/// The shelf modes: cards, list and cover grid. ShelfTemplateSelector (App/Ui/b.cs) picks the
/// "list" and "gridCover" templates by these values and the grid view for any other.
/// </summary>
public static class ConfigValues
{
    public static string FirstValue = "grid";
    public static string SecondValue = "list";
    public static string ThirdValue = "gridCover";
}
