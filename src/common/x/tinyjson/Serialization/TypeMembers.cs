using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Reflection;

namespace common.x.tinyjson.Serialization
{
	/// <summary>
	/// The members of a type that take part in encoding and decoding: public fields and members
	/// marked Include, less those marked Exclude; public properties too when asked for.
	/// </summary>
	public sealed class TypeMembers
	{
		public sealed class Member
		{
			public readonly string Name;
			public readonly Type Type;
			public readonly FieldInfo Field;
			public readonly PropertyInfo Property;
			public readonly ExcludeIfDefault ExcludeIfDefault;

			public Member(FieldInfo field, PropertyInfo property)
			{
				Field = field;
				Property = property;
				MemberInfo info = (MemberInfo)field ?? property;
				Name = info.Name;
				Type = field != null ? field.FieldType : property.PropertyType;
				ExcludeIfDefault = info.GetCustomAttribute<ExcludeIfDefault>(true);
			}

			public bool CanRead
			{
				get { return Field != null || Property.GetGetMethod(true) != null; }
			}

			public bool CanWrite
			{
				get { return Field != null || Property.GetSetMethod(true) != null; }
			}

			public object GetValue(object target)
			{
				return Field != null ? Field.GetValue(target) : Property.GetValue(target, null);
			}

			public void SetValue(object target, object value)
			{
				if (Field != null)
				{
					Field.SetValue(target, value);
				}
				else
				{
					Property.SetValue(target, value, null);
				}
			}

			public bool IsExcludedValue(object value)
			{
				if (ExcludeIfDefault == null)
				{
					return false;
				}
				if (ExcludeIfDefault.HasDefaultValue)
				{
					return Equals(value, ExcludeIfDefault.DefaultValue);
				}
				object typeDefault = Type.IsValueType ? Activator.CreateInstance(Type) : null;
				return Equals(value, typeDefault);
			}
		}

		private const BindingFlags InstanceMembers = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

		private static readonly ConcurrentDictionary<Type, TypeMembers> withProperties = new ConcurrentDictionary<Type, TypeMembers>();
		private static readonly ConcurrentDictionary<Type, TypeMembers> withoutProperties = new ConcurrentDictionary<Type, TypeMembers>();

		public readonly List<Member> Members = new List<Member>();
		private readonly Dictionary<string, Member> byName = new Dictionary<string, Member>();

		public static TypeMembers Of(Type type, bool includePublicProperties)
		{
			ConcurrentDictionary<Type, TypeMembers> cache = includePublicProperties ? withProperties : withoutProperties;
			return cache.GetOrAdd(type, t => new TypeMembers(t, includePublicProperties));
		}

		private TypeMembers(Type type, bool includePublicProperties)
		{
			List<Type> hierarchy = new List<Type>();
			for (Type t = type; t != null && t != typeof(object); t = t.BaseType)
			{
				hierarchy.Insert(0, t);
			}
			foreach (Type t in hierarchy)
			{
				foreach (FieldInfo field in t.GetFields(InstanceMembers))
				{
					if (field.IsDefined(typeof(Exclude), true) || field.IsDefined(typeof(NonSerializedAttribute), true))
					{
						continue;
					}
					if (field.IsPublic || field.IsDefined(typeof(Include), true))
					{
						Add(new Member(field, null));
					}
				}
				foreach (PropertyInfo property in t.GetProperties(InstanceMembers))
				{
					if (property.GetIndexParameters().Length > 0 || property.IsDefined(typeof(Exclude), true))
					{
						continue;
					}
					bool include = property.IsDefined(typeof(Include), true);
					if (!include && includePublicProperties)
					{
						MethodInfo getter = property.GetGetMethod();
						MethodInfo setter = property.GetSetMethod();
						include = getter != null && setter != null;
					}
					if (include)
					{
						Add(new Member(null, property));
					}
				}
			}
		}

		private void Add(Member member)
		{
			Member existing;
			if (byName.TryGetValue(member.Name, out existing))
			{
				Members.Remove(existing);
			}
			byName[member.Name] = member;
			Members.Add(member);
		}
	}
}
