using Newtonsoft.Json;
using System;

/// <summary>
/// Reads a flag that the service sends as 0/1 (or true/false) into a bool, and writes it back as
/// 1 or 0.
/// </summary>
internal sealed class BoolIntConverter : JsonConverter
{
    public BoolIntConverter()
    {
    }

    public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
    {
        writer.WriteValue((bool)value ? 1 : 0);
    }

    public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
    {
        // A JSON null reads as false; "1", 1 and true read as true.
        if (reader.Value == null)
            return false;
        if (reader.Value is bool flag)
            return flag;

        return Convert.ToInt64(reader.Value.ToString()) != 0;
    }

    public override bool CanConvert(Type objectType)
    {
        return objectType == typeof(bool);
    }
}
