public static class StringExtensions
{
  /// <summary>
  /// The text is used as the lookup key itself, so changing a literal also changes the key.
  /// </summary>
  public static string Localize(this string str)
  {
    return ServiceLocator2.GetLanguageManager().GetLanguageStringWithKeyValuePairs(str);
  }

  /// <summary>
  /// Same key lookup, through the attributed-string variant.
  /// </summary>
  public static string LocalizeAlternate(this string str)
  {
    return ServiceLocator2.GetLanguageManager().GetLanguageAttributedStringWithKeyValuePairs(str);
  }
}
