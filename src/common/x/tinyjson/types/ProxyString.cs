using System;
using System.Globalization;

namespace common.x.tinyjson.types
{
	/// <summary>
	/// A JSON string that converts to other types by parsing its text.
	/// </summary>
	public sealed class ProxyString : Variant
	{
		private readonly string value;

		public ProxyString(string value)
		{
			this.value = value;
		}

		public override TypeCode GetTypeCode()
		{
			return TypeCode.String;
		}

		public override string ToString(IFormatProvider provider)
		{
			return value;
		}

		public override bool ToBoolean(IFormatProvider provider)
		{
			// bool.Parse accepts only "true" or "false" in any case, so "1" or "yes" throw
			// FormatException.
			return bool.Parse(value);
		}

		public override char ToChar(IFormatProvider provider)
		{
			// An empty string converts to '\0' instead of throwing.
			return value.Length > 0 ? value[0] : '\0';
		}

		public override DateTime ToDateTime(IFormatProvider provider)
		{
			// RoundtripKind keeps a "Z" or offset suffix as the DateTime's Kind instead of
			// converting to local time.
			return DateTime.Parse(value, provider, DateTimeStyles.RoundtripKind);
		}

		public override decimal ToDecimal(IFormatProvider provider)
		{
			// NumberStyles.Float allows a decimal point and exponent, e.g. "1.5e3" gives 1500, but
			// no thousands separators.
			return decimal.Parse(value, NumberStyles.Float, provider);
		}

		public override double ToDouble(IFormatProvider provider)
		{
			return double.Parse(value, NumberStyles.Float, provider);
		}

		public override float ToSingle(IFormatProvider provider)
		{
			return float.Parse(value, NumberStyles.Float, provider);
		}

		public override byte ToByte(IFormatProvider provider)
		{
			// Integer parses use the default integer style, so "1.0" throws FormatException and
			// "300" throws OverflowException for a byte.
			return byte.Parse(value, provider);
		}

		public override sbyte ToSByte(IFormatProvider provider)
		{
			return sbyte.Parse(value, provider);
		}

		public override short ToInt16(IFormatProvider provider)
		{
			return short.Parse(value, provider);
		}

		public override ushort ToUInt16(IFormatProvider provider)
		{
			return ushort.Parse(value, provider);
		}

		public override int ToInt32(IFormatProvider provider)
		{
			return int.Parse(value, provider);
		}

		public override uint ToUInt32(IFormatProvider provider)
		{
			return uint.Parse(value, provider);
		}

		public override long ToInt64(IFormatProvider provider)
		{
			return long.Parse(value, provider);
		}

		public override ulong ToUInt64(IFormatProvider provider)
		{
			return ulong.Parse(value, provider);
		}

		public override object ToType(Type conversionType, IFormatProvider provider)
		{
			return Convert.ChangeType(value, conversionType, provider);
		}
	}
}
