// Stand-in for the game's server: builds answers in the shape of the game's own DTOs.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace StandInServer
{
	public static class Dtos
	{
		private const BindingFlags Members = BindingFlags.Public | BindingFlags.Instance;

		// A new DTO of the type, its collections and nested DTOs made empty, and what the request names alike copied in.
		public static object Make(Type type, object request)
		{
			object dto = New(type, 0);
			if (dto != null && request != null)
			{
				foreach (FieldInfo field in request.GetType().GetFields(Members))
				{
					Set(dto, field.Name, field.GetValue(request));
				}
				foreach (PropertyInfo property in request.GetType().GetProperties(Members))
				{
					if (property.CanRead && property.GetIndexParameters().Length == 0)
					{
						Set(dto, property.Name, property.GetValue(request, null));
					}
				}
			}
			return dto;
		}

		private static object New(Type type, int depth)
		{
			if (type == typeof(string) || type.IsPrimitive || type.IsEnum || type == typeof(DateTime) || type.IsAbstract || type.IsInterface)
			{
				return type.IsValueType ? Activator.CreateInstance(type) : null;
			}
			if (type.IsArray)
			{
				return Array.CreateInstance(type.GetElementType(), 0);
			}
			if (Nullable.GetUnderlyingType(type) != null || type.GetConstructor(Type.EmptyTypes) == null)
			{
				return type.IsValueType ? Activator.CreateInstance(type) : null;
			}
			object value = Activator.CreateInstance(type);
			if (value is IEnumerable || depth >= 3 || type.Namespace == null || type.Namespace.StartsWith("System"))
			{
				return value;
			}
			foreach (FieldInfo field in type.GetFields(Members))
			{
				if (!field.IsInitOnly && !field.FieldType.IsValueType && field.GetValue(value) == null)
				{
					field.SetValue(value, New(field.FieldType, depth + 1));
				}
			}
			foreach (PropertyInfo property in type.GetProperties(Members))
			{
				if (property.CanRead && property.CanWrite && property.GetIndexParameters().Length == 0
					&& !property.PropertyType.IsValueType && property.GetValue(value, null) == null)
				{
					property.SetValue(value, New(property.PropertyType, depth + 1), null);
				}
			}
			return value;
		}

		public static object Get(object dto, string name)
		{
			if (dto == null)
			{
				return null;
			}
			FieldInfo field = dto.GetType().GetField(name, Members);
			if (field != null)
			{
				return field.GetValue(dto);
			}
			PropertyInfo property = dto.GetType().GetProperty(name, Members);
			return property != null && property.CanRead ? property.GetValue(dto, null) : null;
		}

		// Sets a member where the DTO has it and the value fits; strings and numbers are converted.
		public static void Set(object dto, string name, object value)
		{
			if (dto == null)
			{
				return;
			}
			FieldInfo field = dto.GetType().GetField(name, Members);
			PropertyInfo property = field == null ? dto.GetType().GetProperty(name, Members) : null;
			Type type = field != null ? field.FieldType : property != null && property.CanWrite ? property.PropertyType : null;
			if (type == null || (field != null && field.IsInitOnly))
			{
				return;
			}
			object converted;
			if (!TryConvert(value, type, out converted))
			{
				return;
			}
			if (field != null)
			{
				field.SetValue(dto, converted);
			}
			else
			{
				property.SetValue(dto, converted, null);
			}
		}

		private static bool TryConvert(object value, Type type, out object converted)
		{
			converted = null;
			Type target = Nullable.GetUnderlyingType(type) ?? type;
			if (value == null)
			{
				return !type.IsValueType || target != type;
			}
			if (type.IsInstanceOfType(value))
			{
				converted = value;
				return true;
			}
			try
			{
				if (target.IsEnum)
				{
					converted = value is string ? Enum.Parse(target, (string)value) : Enum.ToObject(target, value);
					return true;
				}
				if (value is IConvertible && typeof(IConvertible).IsAssignableFrom(target))
				{
					converted = Convert.ChangeType(value, target, System.Globalization.CultureInfo.InvariantCulture);
					return true;
				}
			}
			catch (Exception)
			{
			}
			return false;
		}
	}
}
