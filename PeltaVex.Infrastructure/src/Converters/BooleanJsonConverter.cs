/*
 * Newtonsoft.Json converter that reads bool values from loose text: the token is lowercased,
 * trimmed and matched against word and digit forms. It never writes.
 */
using System;
using Newtonsoft.Json;

namespace PeltaVex.Infrastructure.Converters
{
	public class BooleanJsonConverter : JsonConverter
	{
		public override bool CanConvert(Type objectType)
		{
			return objectType == typeof(bool);
		}

		public override object ReadJson(JsonReader reader, Type objectType, object existingValue,
			JsonSerializer serializer)
		{
			switch (reader.Value.ToString().ToLower().Trim())
			{
				case "true":
				case "yes":
				case "1":
				case "y":
					return true;
				case "false":
				case "no":
				case "0":
				case "n":
					return false;
				default:
					// Any other text, such as "maybe", goes to a new default serializer that does
					// not carry the calling serializer's settings.
					return new JsonSerializer().Deserialize(reader, objectType);
			}
		}

		public override bool CanWrite => false;

		public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
		{
		}
	}
}
