/*
 * Parses JSON text into a Variant tree, writes objects as JSON, and turns Variant trees into typed
 * values. Every public decode helper goes through the private Decode. Decode picks a path by
 * testing the target type in a fixed order. It recurses through DecodeArray, DecodeCollection,
 * DecodeDictionary and DecodeObject for each element, entry or member. The only shared state is a
 * concurrent cache of type names looked up from type hints.
 */
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using System.Runtime.CompilerServices;
using common.x.tinyjson.Serialization;
using common.x.tinyjson.types;

namespace common.x.tinyjson
{
	/// <summary>
	/// Entry point of TinyJSON: Load parses text into a Variant, Dump writes an object as text,
	/// MakeInto turns a Variant into a typed value (public fields and members marked Include).
	/// </summary>
	public static class JSON
	{
		private static readonly IFormatProvider Invariant = CultureInfo.InvariantCulture;
		/// <summary>
		/// Caches FindType results by name, a null result included, so each name is resolved
		/// against the loaded assemblies once.
		/// </summary>
		private static readonly ConcurrentDictionary<string, Type> typesByName = new ConcurrentDictionary<string, Type>();

		public static Variant Load(string json)
		{
			if (json == null)
			{
				throw new ArgumentNullException("json");
			}
			return Decoder.Decode(json);
		}

		public static string Dump(object data)
		{
			return Dump(data, EncodeOptions.None);
		}

		public static string Dump(object data, EncodeOptions options)
		{
			return Encoder.Encode(data, options);
		}

		public static void MakeInto<T>(Variant data, out T item)
		{
			item = DecodeType<T>(data);
		}

		public static object MakeFromType(Variant data, Type type)
		{
			return Decode(data, type);
		}

		public static T DecodeType<T>(Variant data)
		{
			return (T)Decode(data, typeof(T));
		}

		public static List<T> DecodeList<T>(Variant data)
		{
			return (List<T>)Decode(data, typeof(List<T>));
		}

		public static T[] DecodeArray<T>(Variant data)
		{
			return (T[])Decode(data, typeof(T[]));
		}

		public static Dictionary<TKey, TValue> DecodeDictionary<TKey, TValue>(Variant data)
		{
			return (Dictionary<TKey, TValue>)Decode(data, typeof(Dictionary<TKey, TValue>));
		}

		private static object Default(Type type)
		{
			return type.IsValueType ? Activator.CreateInstance(type) : null;
		}

		private static object Decode(Variant data, Type type)
		{
			// The null check runs before Nullable unwrapping, so a null value for int? gives null
			// (an empty Nullable boxes to null) and for int gives 0.
			if (data == null)
			{
				return Default(type);
			}
			Type underlying = Nullable.GetUnderlyingType(type);
			if (underlying != null)
			{
				type = underlying;
			}
			if (typeof(Variant).IsAssignableFrom(type))
			{
				return data;
			}
			if (type == typeof(object))
			{
				return DecodeNatural(data);
			}
			if (type == typeof(string))
			{
				// An object or array asked for as a string comes back as its JSON text; scalars
				// come back as their invariant text.
				return data is ProxyObject || data is ProxyArray ? Dump(data) : data.ToString(Invariant);
			}
			if (type.IsEnum)
			{
				// Numbers map to the enum by value, without checking that the value is defined;
				// text is matched to a member name ignoring case, e.g. "red" for Red.
				if (data is ProxyNumber)
				{
					return Enum.ToObject(type, data.ToInt64(Invariant));
				}
				return Enum.Parse(type, data.ToString(Invariant), true);
			}
			if (type == typeof(DateTime))
			{
				return data.ToDateTime(Invariant);
			}
			if (type == typeof(TimeSpan))
			{
				return TimeSpan.Parse(data.ToString(Invariant), Invariant);
			}
			if (type == typeof(Guid))
			{
				return new Guid(data.ToString(Invariant));
			}
			if (type.IsPrimitive || type == typeof(decimal))
			{
				return DecodePrimitive(data, type);
			}
			// Arrays are tested before the ProxyArray branch because they need
			// Array.CreateInstance rather than an Add method.
			if (type.IsArray)
			{
				return DecodeArray(data, type.GetElementType());
			}
			if (data is ProxyArray)
			{
				return DecodeCollection((ProxyArray)data, type);
			}
			if (data is ProxyObject)
			{
				ProxyObject proxy = (ProxyObject)data;
				Type dictionaryType = FindGeneric(type, typeof(IDictionary<,>));
				if (dictionaryType != null)
				{
					return DecodeDictionary(proxy, type, dictionaryType);
				}
				return DecodeObject(proxy, type);
			}
			// Reached when, for example, a JSON string or number is asked for as a class.
			throw new DecodeException("Cannot decode " + data.GetType().Name + " into " + type);
		}

		private static object DecodePrimitive(Variant data, Type type)
		{
			switch (Type.GetTypeCode(type))
			{
			case TypeCode.Boolean:
				return data.ToBoolean(Invariant);
			case TypeCode.Char:
				return data.ToChar(Invariant);
			case TypeCode.SByte:
				return data.ToSByte(Invariant);
			case TypeCode.Byte:
				return data.ToByte(Invariant);
			case TypeCode.Int16:
				return data.ToInt16(Invariant);
			case TypeCode.UInt16:
				return data.ToUInt16(Invariant);
			case TypeCode.Int32:
				return data.ToInt32(Invariant);
			case TypeCode.UInt32:
				return data.ToUInt32(Invariant);
			case TypeCode.Int64:
				return data.ToInt64(Invariant);
			case TypeCode.UInt64:
				return data.ToUInt64(Invariant);
			case TypeCode.Single:
				return data.ToSingle(Invariant);
			case TypeCode.Double:
				return data.ToDouble(Invariant);
			case TypeCode.Decimal:
				return data.ToDecimal(Invariant);
			// Reached by IntPtr and UIntPtr, primitive types with no TypeCode of their own.
			default:
				throw new DecodeException("Cannot decode into " + type);
			}
		}

		private static object DecodeNatural(Variant data)
		{
			if (data is ProxyString)
			{
				return data.ToString(Invariant);
			}
			if (data is ProxyBoolean)
			{
				return data.ToBoolean(Invariant);
			}
			if (data is ProxyNumber)
			{
				// Numbers typed Int64 whose text parses as a long become long, e.g. 42 gives 42L;
				// every other number becomes double.
				if (data.GetTypeCode() == TypeCode.Int64)
				{
					long whole;
					if (long.TryParse(data.ToString(Invariant), NumberStyles.Integer, Invariant, out whole))
					{
						return whole;
					}
				}
				return data.ToDouble(Invariant);
			}
			if (data is ProxyArray)
			{
				List<object> list = new List<object>();
				foreach (Variant item in (ProxyArray)data)
				{
					list.Add(item == null ? null : DecodeNatural(item));
				}
				return list;
			}
			// Any remaining Variant is taken as an object and becomes a string-keyed dictionary,
			// with null members kept as null.
			Dictionary<string, object> dict = new Dictionary<string, object>();
			foreach (KeyValuePair<string, Variant> pair in (ProxyObject)data)
			{
				dict[pair.Key] = pair.Value == null ? null : DecodeNatural(pair.Value);
			}
			return dict;
		}

		private static Array DecodeArray(Variant data, Type elementType)
		{
			ProxyArray proxy = data as ProxyArray;
			if (proxy == null)
			{
				throw new DecodeException("Expected a JSON array for " + elementType + "[]");
			}
			// The array length is the JSON item count; each item is decoded as the element type,
			// so nested arrays recurse.
			Array array = Array.CreateInstance(elementType, proxy.Count);
			for (int i = 0; i < proxy.Count; i++)
			{
				array.SetValue(Decode(proxy[i], elementType), i);
			}
			return array;
		}

		private static object DecodeCollection(ProxyArray proxy, Type type)
		{
			Type enumerableType = FindGeneric(type, typeof(IEnumerable<>));
			if (enumerableType == null)
			{
				throw new DecodeException("Cannot decode a JSON array into " + type);
			}
			Type elementType = enumerableType.GetGenericArguments()[0];
			Type concrete = type;
			// An interface or abstract target gets a HashSet when it is an ISet, otherwise a List,
			// e.g. IEnumerable<int> becomes List<int>.
			if (type.IsInterface || type.IsAbstract)
			{
				concrete = FindGeneric(type, typeof(ISet<>)) != null ? typeof(HashSet<>).MakeGenericType(elementType) : typeof(List<>).MakeGenericType(elementType);
			}
			object collection = Activator.CreateInstance(concrete);
			// The concrete type needs a public parameterless constructor and a public Add that
			// takes exactly the element type.
			MethodInfo add = concrete.GetMethod("Add", new[] { elementType });
			if (add == null)
			{
				throw new DecodeException("Cannot add items to " + concrete);
			}
			foreach (Variant item in proxy)
			{
				add.Invoke(collection, new[] { Decode(item, elementType) });
			}
			return collection;
		}

		private static object DecodeDictionary(ProxyObject proxy, Type type, Type dictionaryType)
		{
			Type[] arguments = dictionaryType.GetGenericArguments();
			Type keyType = arguments[0];
			Type valueType = arguments[1];
			Type concrete = type.IsInterface || type.IsAbstract ? typeof(Dictionary<,>).MakeGenericType(keyType, valueType) : type;
			IDictionary dict = (IDictionary)Activator.CreateInstance(concrete);
			foreach (KeyValuePair<string, Variant> pair in proxy)
			{
				// The type hint entry carries no data, so it is not added as a key.
				if (pair.Key == ProxyObject.TypeHintName)
				{
					continue;
				}
				// Keys are converted before insertion and the indexer overwrites, so JSON keys "1"
				// and "01" decoded as int keys leave one entry.
				dict[DecodeKey(pair.Key, keyType)] = Decode(pair.Value, valueType);
			}
			return dict;
		}

		private static object DecodeKey(string key, Type keyType)
		{
			if (keyType == typeof(string) || keyType == typeof(object))
			{
				return key;
			}
			if (keyType.IsEnum)
			{
				return Enum.Parse(keyType, key, true);
			}
			// Other key types go through Convert.ChangeType, e.g. "7" becomes 7 for int keys.
			return Convert.ChangeType(key, keyType, Invariant);
		}

		private static object DecodeObject(ProxyObject proxy, Type type)
		{
			Type actual = type;
			string hint = proxy.TypeHint;
			if (hint != null)
			{
				Type hinted = FindType(hint);
				// A hint is used only if it names a type assignable to the requested one;
				// otherwise the requested type is built.
				if (hinted != null && type.IsAssignableFrom(hinted))
				{
					actual = hinted;
				}
			}
			if (actual.IsInterface || actual.IsAbstract)
			{
				throw new DecodeException("Cannot make an instance of " + actual + " without a type hint");
			}
			object instance = Instantiate(actual);
			foreach (TypeMembers.Member member in TypeMembers.Of(actual, true).Members)
			{
				Variant value;
				// JSON keys with no writable member are ignored, and members absent from the JSON
				// keep the values the instance was made with.
				if (!member.CanWrite || !proxy.TryGetValue(member.Name, out value))
				{
					continue;
				}
				member.SetValue(instance, Decode(value, member.Type));
			}
			return instance;
		}

		private static object Instantiate(Type type)
		{
			// A value type, or a type with a parameterless constructor (public or not), is built
			// through it; otherwise no constructor runs and all fields start zero or null.
			if (type.IsValueType || type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null)
			{
				return Activator.CreateInstance(type, true);
			}
			return RuntimeHelpers.GetUninitializedObject(type);
		}

		private static Type FindGeneric(Type type, Type definition)
		{
			if (type.IsGenericType && type.GetGenericTypeDefinition() == definition)
			{
				return type;
			}
			// Only the type itself and its interfaces are checked, and the first match is
			// returned; GetInterfaces includes interfaces inherited from base classes.
			foreach (Type face in type.GetInterfaces())
			{
				if (face.IsGenericType && face.GetGenericTypeDefinition() == definition)
				{
					return face;
				}
			}
			return null;
		}

		private static Type FindType(string name)
		{
			return typesByName.GetOrAdd(name, n =>
			{
				// Type.GetType is tried first, then each loaded assembly in turn, so a plain full
				// name can be found outside this assembly.
				Type found = Type.GetType(n);
				if (found != null)
				{
					return found;
				}
				foreach (Assembly assembly in AppDomain.CurrentDomain.GetAssemblies())
				{
					found = assembly.GetType(n);
					if (found != null)
					{
						return found;
					}
				}
				return null;
			});
		}
	}
}
