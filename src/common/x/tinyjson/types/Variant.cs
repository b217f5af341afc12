using System;
using System.Globalization;

namespace common.x.tinyjson.types
{
	/// <summary>
	/// A decoded JSON value: an object, array, string, number or boolean (null decodes to null).
	/// </summary>
	public abstract class Variant : IConvertible
	{
		/// <summary>
		/// Invariant culture keeps "1.5" parsing the same on any device locale.
		/// </summary>
		protected static readonly IFormatProvider FormatProvider = CultureInfo.InvariantCulture;

		/// <summary>
		/// Throws unless a subclass overrides it; neither ProxyObject nor ProxyString does.
		/// </summary>
		public virtual Variant this[int index]
		{
			get { throw new NotSupportedException("Variant is not an array."); }
			set { throw new NotSupportedException("Variant is not an array."); }
		}

		/// <summary>
		/// Make, Make(out) and MakeInto all go through JSON.MakeInto and differ only in how the
		/// result comes back.
		/// </summary>
		public T Make<T>()
		{
			T item;
			JSON.MakeInto(this, out item);
			return item;
		}

		public void Make<T>(out T item)
		{
			JSON.MakeInto(this, out item);
		}

		public void MakeInto<T>(out T item)
		{
			JSON.MakeInto(this, out item);
		}

		public virtual TypeCode GetTypeCode()
		{
			return TypeCode.Object;
		}

		/// <summary>
		/// Every base conversion throws InvalidCastException, and a subclass overrides only those
		/// its JSON kind supports, so a ProxyObject converts only to string.
		/// </summary>
		public virtual object ToType(Type conversionType, IFormatProvider provider)
		{
			throw new InvalidCastException("Cannot convert " + GetType() + " to " + conversionType.Name);
		}

		public virtual DateTime ToDateTime(IFormatProvider provider)
		{
			throw new InvalidCastException("Cannot convert " + GetType() + " to DateTime");
		}

		public virtual bool ToBoolean(IFormatProvider provider)
		{
			throw new InvalidCastException("Cannot convert " + GetType() + " to Boolean");
		}

		public virtual byte ToByte(IFormatProvider provider)
		{
			throw new InvalidCastException("Cannot convert " + GetType() + " to Byte");
		}

		public virtual char ToChar(IFormatProvider provider)
		{
			throw new InvalidCastException("Cannot convert " + GetType() + " to Char");
		}

		public virtual decimal ToDecimal(IFormatProvider provider)
		{
			throw new InvalidCastException("Cannot convert " + GetType() + " to Decimal");
		}

		public virtual double ToDouble(IFormatProvider provider)
		{
			throw new InvalidCastException("Cannot convert " + GetType() + " to Double");
		}

		public virtual short ToInt16(IFormatProvider provider)
		{
			throw new InvalidCastException("Cannot convert " + GetType() + " to Int16");
		}

		public virtual int ToInt32(IFormatProvider provider)
		{
			throw new InvalidCastException("Cannot convert " + GetType() + " to Int32");
		}

		public virtual long ToInt64(IFormatProvider provider)
		{
			throw new InvalidCastException("Cannot convert " + GetType() + " to Int64");
		}

		public virtual sbyte ToSByte(IFormatProvider provider)
		{
			throw new InvalidCastException("Cannot convert " + GetType() + " to SByte");
		}

		public virtual float ToSingle(IFormatProvider provider)
		{
			throw new InvalidCastException("Cannot convert " + GetType() + " to Single");
		}

		public virtual string ToString(IFormatProvider provider)
		{
			throw new InvalidCastException("Cannot convert " + GetType() + " to String");
		}

		public virtual ushort ToUInt16(IFormatProvider provider)
		{
			throw new InvalidCastException("Cannot convert " + GetType() + " to UInt16");
		}

		public virtual uint ToUInt32(IFormatProvider provider)
		{
			throw new InvalidCastException("Cannot convert " + GetType() + " to UInt32");
		}

		public virtual ulong ToUInt64(IFormatProvider provider)
		{
			throw new InvalidCastException("Cannot convert " + GetType() + " to UInt64");
		}

		public override string ToString()
		{
			return ToString(FormatProvider);
		}

		/// <summary>
		/// These operators dereference the variant, so a decoded JSON null throws
		/// NullReferenceException here. Only the string operator maps null to null.
		/// </summary>
		public static implicit operator bool(Variant variant)
		{
			return variant.ToBoolean(FormatProvider);
		}

		public static implicit operator float(Variant variant)
		{
			return variant.ToSingle(FormatProvider);
		}

		public static implicit operator double(Variant variant)
		{
			return variant.ToDouble(FormatProvider);
		}

		public static implicit operator decimal(Variant variant)
		{
			return variant.ToDecimal(FormatProvider);
		}

		public static implicit operator short(Variant variant)
		{
			return variant.ToInt16(FormatProvider);
		}

		public static implicit operator ushort(Variant variant)
		{
			return variant.ToUInt16(FormatProvider);
		}

		public static implicit operator int(Variant variant)
		{
			return variant.ToInt32(FormatProvider);
		}

		public static implicit operator uint(Variant variant)
		{
			return variant.ToUInt32(FormatProvider);
		}

		public static implicit operator long(Variant variant)
		{
			return variant.ToInt64(FormatProvider);
		}

		public static implicit operator ulong(Variant variant)
		{
			return variant.ToUInt64(FormatProvider);
		}

		public static implicit operator string(Variant variant)
		{
			return variant == null ? null : variant.ToString(FormatProvider);
		}
	}
}
