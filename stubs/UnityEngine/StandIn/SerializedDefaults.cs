// Stand-in for Unity's serializer on a new component: serialized strings, arrays, lists and [Serializable] objects are
// never null, as Unity leaves them; references to other objects stay null until a scene or the code sets them.
using System;
using System.Collections;
using System.Reflection;

namespace UnityEngine.StandIn
{
	public static class SerializedDefaults
	{
		const int MaxDepth = 7;

		public static void Fill(object target)
		{
			Fill(target, 0);
		}

		static void Fill(object target, int depth)
		{
			if (depth >= MaxDepth)
				return;
			for (Type t = target.GetType(); t != null && t.Assembly != typeof(Component).Assembly; t = t.BaseType)
			{
				foreach (FieldInfo field in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (!IsSerialized(field) || field.GetValue(target) != null)
						continue;
					object value = DefaultOf(field.FieldType, depth);
					if (value != null)
						field.SetValue(target, value);
				}
			}
		}

		static bool IsSerialized(FieldInfo field)
		{
			if (field.IsInitOnly || field.IsLiteral || field.IsNotSerialized)
				return false;
			return field.IsPublic || field.IsDefined(typeof(SerializeField), true);
		}

		// Unity serializes no arrays or lists of delegates.
		static bool IsElementSerialized(Type type)
		{
			return !typeof(Delegate).IsAssignableFrom(type);
		}

		static object DefaultOf(Type type, int depth)
		{
			if (type == typeof(string))
				return string.Empty;
			if (type.IsArray)
				return type.GetArrayRank() == 1 && IsElementSerialized(type.GetElementType()) ? Array.CreateInstance(type.GetElementType(), 0) : null;
			if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(System.Collections.Generic.List<>))
				return IsElementSerialized(type.GetGenericArguments()[0]) ? Activator.CreateInstance(type) : null;
			if (type.IsClass && !type.IsAbstract && type.IsSerializable && !typeof(Object).IsAssignableFrom(type)
				&& !typeof(Delegate).IsAssignableFrom(type) && !typeof(IEnumerable).IsAssignableFrom(type)
				&& type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null)
			{
				object value = Activator.CreateInstance(type, true);
				Fill(value, depth + 1);
				return value;
			}
			return null;
		}
	}
}
