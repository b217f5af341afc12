using System;
using System.Globalization;

namespace common.x.tinyjson.types
{
	/// <summary>
	/// A JSON number, kept as its text so that each target type parses it without loss.
	/// </summary>
	public sealed class ProxyNumber : Variant
	{
		private readonly string value;

		public ProxyNumber(string value)
		{
			this.value = value;
		}

		private bool IsIntegral
		{
			get { return value.IndexOfAny(new[] { '.', 'e', 'E' }) < 0; }
		}

		private decimal Whole()
		{
			return Math.Truncate(decimal.Parse(value, NumberStyles.Float, FormatProvider));
		}

		public override TypeCode GetTypeCode()
		{
			return IsIntegral ? TypeCode.Int64 : TypeCode.Double;
		}

		public override bool ToBoolean(IFormatProvider provider)
		{
			return ToDouble(provider) != 0;
		}

		public override char ToChar(IFormatProvider provider)
		{
			return (char)ToUInt16(provider);
		}

		public override decimal ToDecimal(IFormatProvider provider)
		{
			return decimal.Parse(value, NumberStyles.Float, FormatProvider);
		}

		public override double ToDouble(IFormatProvider provider)
		{
			return double.Parse(value, NumberStyles.Float, FormatProvider);
		}

		public override float ToSingle(IFormatProvider provider)
		{
			return float.Parse(value, NumberStyles.Float, FormatProvider);
		}

		public override byte ToByte(IFormatProvider provider)
		{
			return IsIntegral ? byte.Parse(value, FormatProvider) : (byte)Whole();
		}

		public override sbyte ToSByte(IFormatProvider provider)
		{
			return IsIntegral ? sbyte.Parse(value, NumberStyles.Integer, FormatProvider) : (sbyte)Whole();
		}

		public override short ToInt16(IFormatProvider provider)
		{
			return IsIntegral ? short.Parse(value, NumberStyles.Integer, FormatProvider) : (short)Whole();
		}

		public override ushort ToUInt16(IFormatProvider provider)
		{
			return IsIntegral ? ushort.Parse(value, FormatProvider) : (ushort)Whole();
		}

		public override int ToInt32(IFormatProvider provider)
		{
			return IsIntegral ? int.Parse(value, NumberStyles.Integer, FormatProvider) : (int)Whole();
		}

		public override uint ToUInt32(IFormatProvider provider)
		{
			return IsIntegral ? uint.Parse(value, FormatProvider) : (uint)Whole();
		}

		public override long ToInt64(IFormatProvider provider)
		{
			return IsIntegral ? long.Parse(value, NumberStyles.Integer, FormatProvider) : (long)Whole();
		}

		public override ulong ToUInt64(IFormatProvider provider)
		{
			return IsIntegral ? ulong.Parse(value, FormatProvider) : (ulong)Whole();
		}

		public override DateTime ToDateTime(IFormatProvider provider)
		{
			return new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc).AddMilliseconds(ToDouble(provider));
		}

		public override string ToString(IFormatProvider provider)
		{
			return value;
		}

		public override object ToType(Type conversionType, IFormatProvider provider)
		{
			return Convert.ChangeType(ToDecimal(provider), conversionType, provider);
		}
	}
}
