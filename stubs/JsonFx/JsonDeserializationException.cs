// Stand-in for JsonFx's JsonFx.Json.JsonDeserializationException, thrown by JsonReader on text it can't read.
using System;

namespace JsonFx.Json
{
	public class JsonDeserializationException : Exception
	{
		public JsonDeserializationException(string message, Exception innerException) : base(message, innerException)
		{
		}
	}
}
