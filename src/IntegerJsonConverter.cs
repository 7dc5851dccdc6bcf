/*
 * Converts int values for Newtonsoft.Json, writing them as plain integers and reading any token
 * through its string form.
 */
using Newtonsoft.Json;
using System;

internal sealed class IntegerJsonConverter : JsonConverter
{
    public IntegerJsonConverter()
    {
    }

    public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
    {
        writer.WriteValue((int)value);
    }

    public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
    {
        int result = 0;

        // A null token reads as 0. Both the string "42" and the number 42 give 42, while
        // non-numeric text makes int.Parse throw.
        if (reader.Value != null)
            result = int.Parse(reader.Value.ToString());

        return result;
    }

    public override bool CanConvert(Type objectType)
    {
        return objectType == typeof(int);
    }
}
