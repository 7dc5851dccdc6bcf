public static class StringExtensions
{
  /// <summary>
  /// The text is used as the lookup key itself, so changing a literal also changes the key.
  /// </summary>
  public static string Localize(this string str)
  {
    return ServiceLocator2.GetLanguageManager().Transform(str);
  }

  /// <summary>
  /// The reverse lookup: maps localized text back to its key.
  /// </summary>
  public static string LocalizeAlternate(this string str)
  {
    return ServiceLocator2.GetLanguageManager().Format(str);
  }
}
