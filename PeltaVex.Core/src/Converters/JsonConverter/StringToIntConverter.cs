/*
 * Json.NET converter that reads int properties whose JSON value may contain dots; writing is not
 * supported and always throws.
 */
using System;

using Newtonsoft.Json;

namespace PeltaVex.Core.Converters.JsonConverter
{
    public class StringToIntConverter: Newtonsoft.Json.JsonConverter
    {
        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            throw new NotSupportedException();
        }

        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            if (objectType == typeof(int))
            {
                // Every dot is removed before parsing, so "1.234" becomes 1234; a null value, or a
                // separator such as a comma, makes this line throw.
                return Convert.ToInt32(reader.Value.ToString().Replace(".", string.Empty));
            }
            return reader.Value;
        }

        public override bool CanConvert(Type objectType)
        {
            return objectType == typeof(int);
        }
    }
}
