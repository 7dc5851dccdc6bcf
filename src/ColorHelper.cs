/// <summary>
/// Keeps only the high byte of a packed int color, zeroing the lower three bytes.
/// </summary>
internal static class ColorHelper
{
    public static int MaskAlpha(int color)
    {
        return color & unchecked((int)0xFF000000);
    }
}
