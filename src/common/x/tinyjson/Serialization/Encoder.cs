using System;
using System.Collections;
using System.Globalization;
using System.Text;
using common.x.tinyjson.types;

namespace common.x.tinyjson.Serialization
{
	/// <summary>
	/// Writes objects as JSON text: public fields and members marked Include, by reflection.
	/// </summary>
	public sealed class Encoder
	{
		private readonly StringBuilder builder = new StringBuilder();
		private readonly EncodeOptions options;

		private Encoder(EncodeOptions options)
		{
			this.options = options;
		}

		public static string Encode(object value, EncodeOptions options)
		{
			Encoder encoder = new Encoder(options);
			encoder.EncodeValue(value, false);
			return encoder.builder.ToString();
		}

		private bool TypeHints
		{
			get { return (options & EncodeOptions.NoTypeHints) != EncodeOptions.NoTypeHints; }
		}

		private bool IncludePublicProperties
		{
			get { return (options & EncodeOptions.IncludePublicProperties) == EncodeOptions.IncludePublicProperties; }
		}

		private void EncodeValue(object value, bool forceTypeHint)
		{
			if (value == null)
			{
				builder.Append("null");
			}
			else if (value is string)
			{
				EncodeString((string)value);
			}
			else if (value is Variant)
			{
				EncodeVariant((Variant)value);
			}
			else if (value is char || value is Enum || value is Guid)
			{
				EncodeString(value.ToString());
			}
			else if (value is bool)
			{
				builder.Append((bool)value ? "true" : "false");
			}
			else if (value is float)
			{
				builder.Append(((float)value).ToString("R", CultureInfo.InvariantCulture));
			}
			else if (value is double)
			{
				builder.Append(((double)value).ToString("R", CultureInfo.InvariantCulture));
			}
			else if (value is DateTime)
			{
				EncodeString(((DateTime)value).ToString("o", CultureInfo.InvariantCulture));
			}
			else if (value is TimeSpan)
			{
				EncodeString(((TimeSpan)value).ToString("c", CultureInfo.InvariantCulture));
			}
			else if (value.GetType().IsPrimitive || value is decimal)
			{
				builder.Append(Convert.ToString(value, CultureInfo.InvariantCulture));
			}
			else if (value is IDictionary)
			{
				EncodeDictionary((IDictionary)value);
			}
			else if (value is IEnumerable)
			{
				EncodeArray((IEnumerable)value);
			}
			else
			{
				EncodeObject(value, forceTypeHint);
			}
		}

		private void EncodeVariant(Variant value)
		{
			if (value is ProxyString)
			{
				EncodeString(value.ToString());
			}
			else if (value is ProxyNumber || value is ProxyBoolean)
			{
				builder.Append(value.ToString());
			}
			else if (value is ProxyArray)
			{
				EncodeArray((ProxyArray)value);
			}
			else if (value is ProxyObject)
			{
				BeginObject();
				bool first = true;
				foreach (var pair in (ProxyObject)value)
				{
					WriteKey(pair.Key, ref first);
					EncodeValue(pair.Value, false);
				}
				EndObject();
			}
		}

		private void EncodeObject(object value, bool forceTypeHint)
		{
			Type type = value.GetType();
			BeginObject();
			bool first = true;
			if (forceTypeHint && TypeHints)
			{
				WriteKey(ProxyObject.TypeHintName, ref first);
				EncodeString(type.FullName);
			}
			foreach (TypeMembers.Member member in TypeMembers.Of(type, IncludePublicProperties).Members)
			{
				if (!member.CanRead)
				{
					continue;
				}
				object memberValue = member.GetValue(value);
				if (member.IsExcludedValue(memberValue))
				{
					continue;
				}
				WriteKey(member.Name, ref first);
				EncodeValue(memberValue, memberValue != null && memberValue.GetType() != member.Type);
			}
			EndObject();
		}

		private void EncodeDictionary(IDictionary value)
		{
			Type valueType = null;
			Type[] arguments = value.GetType().IsGenericType ? value.GetType().GetGenericArguments() : null;
			if (arguments != null && arguments.Length == 2)
			{
				valueType = arguments[1];
			}
			BeginObject();
			bool first = true;
			foreach (DictionaryEntry entry in value)
			{
				WriteKey(Convert.ToString(entry.Key, CultureInfo.InvariantCulture), ref first);
				EncodeValue(entry.Value, valueType != null && entry.Value != null && entry.Value.GetType() != valueType);
			}
			EndObject();
		}

		private void EncodeArray(IEnumerable value)
		{
			Type elementType = null;
			if (value.GetType().IsArray)
			{
				elementType = value.GetType().GetElementType();
			}
			else if (value.GetType().IsGenericType && value.GetType().GetGenericArguments().Length == 1)
			{
				elementType = value.GetType().GetGenericArguments()[0];
			}
			builder.Append('[');
			bool first = true;
			foreach (object item in value)
			{
				if (!first)
				{
					builder.Append(',');
				}
				first = false;
				EncodeValue(item, elementType != null && item != null && item.GetType() != elementType);
			}
			builder.Append(']');
		}

		private void BeginObject()
		{
			builder.Append('{');
		}

		private void EndObject()
		{
			builder.Append('}');
		}

		private void WriteKey(string key, ref bool first)
		{
			if (!first)
			{
				builder.Append(',');
			}
			first = false;
			EncodeString(key);
			builder.Append(':');
		}

		private void EncodeString(string value)
		{
			builder.Append('"');
			foreach (char c in value)
			{
				switch (c)
				{
				case '"':
					builder.Append("\\\"");
					break;
				case '\\':
					builder.Append("\\\\");
					break;
				case '\b':
					builder.Append("\\b");
					break;
				case '\f':
					builder.Append("\\f");
					break;
				case '\n':
					builder.Append("\\n");
					break;
				case '\r':
					builder.Append("\\r");
					break;
				case '\t':
					builder.Append("\\t");
					break;
				default:
					if (c < ' ')
					{
						builder.Append("\\u");
						builder.Append(((int)c).ToString("x4", CultureInfo.InvariantCulture));
					}
					else
					{
						builder.Append(c);
					}
					break;
				}
			}
			builder.Append('"');
		}
	}
}
