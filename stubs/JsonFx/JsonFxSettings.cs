// Stand-in for JsonFx's reading and writing rules, as Newtonsoft.Json settings: public fields and properties,
// [JsonIgnore] honoured, enums as names, untyped values as Dictionary<string, object>, object[] and plain numbers.
using System;
using System.Collections.Generic;
using System.Reflection;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using Newtonsoft.Json.Serialization;

namespace JsonFx.Json
{
	internal static class JsonFxSettings
	{
		public static readonly JsonSerializerSettings Settings = new JsonSerializerSettings
		{
			ContractResolver = new IgnoringResolver(),
			Converters = { new StringEnumConverter(), new PlainObjectConverter() },
			NullValueHandling = NullValueHandling.Include,
			DateParseHandling = DateParseHandling.None,
			ReferenceLoopHandling = ReferenceLoopHandling.Ignore,
		};

		private class IgnoringResolver : DefaultContractResolver
		{
			protected override JsonProperty CreateProperty(MemberInfo member, MemberSerialization memberSerialization)
			{
				JsonProperty property = base.CreateProperty(member, memberSerialization);
				if (member.IsDefined(typeof(JsonIgnoreAttribute), true))
				{
					property.Ignored = true;
				}
				return property;
			}
		}

		private class PlainObjectConverter : JsonConverter
		{
			public override bool CanWrite => false;

			public override bool CanConvert(Type objectType)
			{
				return objectType == typeof(object) || objectType == typeof(Dictionary<string, object>);
			}

			public override object ReadJson(Newtonsoft.Json.JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
			{
				if (reader.TokenType == JsonToken.None)
				{
					reader.Read();
				}
				return ReadValue(reader);
			}

			private static object ReadValue(Newtonsoft.Json.JsonReader reader)
			{
				switch (reader.TokenType)
				{
					case JsonToken.StartObject:
						var dictionary = new Dictionary<string, object>();
						while (reader.Read() && reader.TokenType != JsonToken.EndObject)
						{
							string key = (string)reader.Value;
							reader.Read();
							dictionary[key] = ReadValue(reader);
						}
						return dictionary;
					case JsonToken.StartArray:
						var list = new List<object>();
						while (reader.Read() && reader.TokenType != JsonToken.EndArray)
						{
							list.Add(ReadValue(reader));
						}
						return list.ToArray();
					case JsonToken.Integer:
						long number = Convert.ToInt64(reader.Value);
						return number >= int.MinValue && number <= int.MaxValue ? (object)(int)number : number;
					case JsonToken.Comment:
						reader.Read();
						return ReadValue(reader);
					default:
						return reader.Value;
				}
			}

			public override void WriteJson(Newtonsoft.Json.JsonWriter writer, object value, JsonSerializer serializer)
			{
				throw new NotSupportedException();
			}
		}
	}
}
