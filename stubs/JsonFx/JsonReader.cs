// Stand-in for JsonFx's JsonFx.Json.JsonReader; the work is handed on to Newtonsoft.Json.
using System;
using System.IO;
using Newtonsoft.Json;

namespace JsonFx.Json
{
	public class JsonReader
	{
		private readonly TextReader input;

		public JsonReader(string input)
		{
			this.input = new StringReader(input ?? string.Empty);
		}

		public JsonReader(Stream input)
		{
			this.input = new StreamReader(input);
		}

		public T Deserialize<T>()
		{
			return (T)Deserialize(typeof(T));
		}

		public object Deserialize(Type type)
		{
			string text = input.ReadToEnd();
			if (string.IsNullOrWhiteSpace(text))
			{
				return type.IsValueType ? Activator.CreateInstance(type) : null;
			}
			try
			{
				return JsonConvert.DeserializeObject(text, type, JsonFxSettings.Settings);
			}
			catch (JsonException e)
			{
				throw new JsonDeserializationException(e.Message, e);
			}
		}

		public static T Deserialize<T>(string value)
		{
			return new JsonReader(value).Deserialize<T>();
		}
	}
}
