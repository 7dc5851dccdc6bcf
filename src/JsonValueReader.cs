/*
 * Reads typed values from a Newtonsoft JObject by key and returns a fallback instead of throwing
 * when the key is absent or the value cannot be converted. Each typed getter first asks IsMissing,
 * which treats a null token, empty text or the configured null text as absent, then casts the
 * token and catches any failure. Instance overloads apply the static ones to the wrapped object,
 * and each name ending in 2 behaves like its counterpart. The int reader retries through the
 * double reader, and the array and object readers fall back to new empty containers.
 */
using Newtonsoft.Json.Linq;
using System;

internal sealed class JsonValueReader
{
  private JObject json;

  public JsonValueReader(JObject json)
  {
    this.json = json;
  }
  #region 
  public string GetString(string key)
  {
    return GetString(this.json, key, string.Empty);
  }
  public string GetString2(string key)
  {
    return GetString(this.json, key, string.Empty);
  }
  public string GetString(string key, string defaultType)
  {
    return GetString(this.json, key, defaultType);
  }
  public static string GetString(JObject token, string key)
  {
    return GetString(token, key, string.Empty);
  }
  public static string GetString2(JObject token, string key)
  {
    return GetString(token, key, string.Empty);
  }
  public static string GetString(JObject original, string key, string defaultType)
  {
    JToken jToken = original.GetValue(key);
    // A string value "null" also counts as missing, since it renders as the configured null text.
    if (IsMissing(jToken))
    {
      return defaultType;
    }
    try
    {
      // The string cast also accepts numbers and booleans, so 42 reads as "42"; an object or array
      // fails the cast and yields the default.
      return (string)jToken;
    }
    catch (Exception e)
    {
      return defaultType;
    }
  }
  #endregion 
  #region 
  public bool GetBool(string key)
  {
    return GetBool(this.json, key, false);
  }
  public bool GetBool2(string key)
  {
    return GetBool(this.json, key, false);
  }
  public bool GetBool(string key, bool defaultValue)
  {
    return GetBool(this.json, key, defaultValue);
  }
  public static bool GetBool(JObject token, string key)
  {
    return GetBool(token, key, false);
  }
  public static bool GetBool2(JObject token, string key)
  {
    return GetBool(token, key, false);
  }
  public static bool GetBool(JObject original, string key, bool defaultType)
  {
    JToken jToken = original.GetValue(key);
    if (IsMissing(jToken))
    {
      return defaultType;
    }
    try
    {
      // JSON true and false convert to 1 and 0 here; text that is no number, such as "true", skips
      // the cast and goes to the string tests below.
      int value = jToken.Type == JTokenType.String && !int.TryParse((string)jToken, out _) ? -1 : (int)jToken;
      // The texts "1" and "0" parse here too and decide like the numbers.
      if (value == 1)
      {
        return true;
      }
      else if (value == 0)
      {
        return false;
      }
      else
      {
        // This branch is reached with integers other than 0 and 1, for which the bool cast decides,
        // and with text that is no number, which the string tests read.
        string stringValue = (string)jToken;
        // ToLower makes the match case-insensitive, so "TRUE" and "False" both decide; other text
        // such as "yes" reaches the bool cast, which throws and returns the default.
        if (stringValue.ToLower().Equals("true") || jToken.Equals(bool.TrueString))
        {
          return true;
        }
        else if (stringValue.ToLower().Equals("false") || jToken.Equals(bool.FalseString))
        {
          return false;
        }
        return (bool)jToken;
      }
    }
    catch (Exception e)
    {
      return defaultType;
    }
  }
  #endregion 
  #region 
  public int GetInt(string key)
  {
    return GetInt(this.json, key, 0);
  }
  public int GetInt2(string key)
  {
    return GetInt(this.json, key, 0);
  }
  public int GetInt(string key, int defaultValue)
  {
    return GetInt(this.json, key, defaultValue);
  }
  public static int GetInt(JObject token, string key)
  {
    return GetInt(token, key, 0);
  }
  public static int GetInt2(JObject token, string key)
  {
    return GetInt(token, key, 0);
  }
  public static int GetInt(JObject original, string key, int defaultType)
  {
    JToken jToken = original.GetValue(key);
    if (IsMissing(jToken))
    {
      return defaultType;
    }
    try
    {
      // Text such as "12.7" fails the int cast, so the double reader below reads 12.7 and the
      // result is truncated to 12.
      return (int)jToken;
    }
    catch (Exception e)
    {
      // The default passes through as a double and comes back unchanged when the double read fails
      // as well.
      return (int)GetDouble(original, key, (double)defaultType);
    }
  }
  #endregion 
  #region 
  public double GetDouble(string key)
  {
    return GetDouble(this.json, key, 0d);
  }
  public double GetDouble2(string key)
  {
    return GetDouble(this.json, key, 0d);
  }
  public double GetDouble(string key, double defaultValue)
  {
    return GetDouble(this.json, key, defaultValue);
  }
  public static double GetDouble(JObject token, string key)
  {
    return GetDouble(token, key, 0d);
  }
  public static double GetDouble2(JObject token, string key)
  {
    return GetDouble(token, key, 0d);
  }
  public static double GetDouble(JObject original, string key, double defaultType)
  {
    JToken jToken = original.GetValue(key);
    if (IsMissing(jToken))
    {
      return defaultType;
    }
    try
    {
      return (double)jToken;
    }
    catch (Exception e)
    {
      return defaultType;
    }
  }
  #endregion 
  #region 
  public JArray GetArray(string key)
  {
    return GetArray2(this.json, key);
  }
  public JArray GetArray2(string key)
  {
    return GetArray2(this.json, key);
  }
  public static JArray GetArray(JObject token, string key)
  {
    return GetArray2(token, key);
  }
  public static JArray GetArray2(JObject original, string key)
  {
    // A new array is made on each call, so a caller that fills the returned default changes
    // neither other callers nor the wrapped JSON.
    JArray defaultType = new JArray();
    JToken jToken = original.GetValue(key);
    if (IsMissing(jToken))
    {
      return defaultType;
    }
    try
    {
      // Any other token type, such as an object or a number, fails this cast and yields the empty
      // default.
      return (JArray)jToken;
    }
    catch (Exception e)
    {
      return defaultType;
    }
  }
  #endregion
  #region 
  public JObject GetObject(string key)
  {
    return GetObject2(this.json, key);
  }
  public JObject GetObject2(string key)
  {
    return GetObject2(this.json, key);
  }
  public static JObject GetObject(JObject token, string key)
  {
    return GetObject2(token, key);
  }
  public static JObject GetObject2(JObject original, string key)
  {
    JObject defaultType = new JObject();
    JToken jToken = original.GetValue(key);
    if (IsMissing(jToken))
    {
      return defaultType;
    }
    try
    {
      return (JObject)jToken;
    }
    catch (Exception e)
    {
      return defaultType;
    }
  }
  #endregion
  #region null
  public bool IsMissing()
  {
    // A non-null wrapped object renders as JSON text in braces, which matches neither the null
    // text nor empty, so only a null object counts as missing.
    return IsMissing(this.json);
  }
  public static bool IsMissing(JToken jToken)
  {
    if (jToken == null)
    {
      return true;
    }
    return JsonConfig.getInstance().NullValue.Equals(jToken.ToString()) || string.Empty.Equals(jToken.ToString());
  }
  #endregion 
  public override string ToString()
  {
    return this.json.ToString();
  }
}

/// <summary>
/// The text a value the service leaves empty is sent as.
/// </summary>
internal sealed class JsonConfig
{
  private static JsonConfig instance;

  /// <summary>
  /// This field is public and shared through the single instance, so changing it changes what every
  /// IsMissing call treats as absent.
  /// </summary>
  public string NullValue = "null";

  /// <summary>
  /// Creates the instance on first use and returns the same one afterwards.
  /// </summary>
  public static JsonConfig getInstance()
  {
    if (instance == null)
    {
      instance = new JsonConfig();
    }
    return instance;
  }
}
