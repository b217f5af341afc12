using System;

namespace common.x.tinyjson.types
{
	public sealed class ProxyBoolean : Variant
	{
		private readonly bool value;

		public ProxyBoolean(bool value)
		{
			this.value = value;
		}

		public override TypeCode GetTypeCode()
		{
			return TypeCode.Boolean;
		}

		public override bool ToBoolean(IFormatProvider provider)
		{
			return value;
		}

		public override string ToString(IFormatProvider provider)
		{
			return value ? "true" : "false";
		}

		public override object ToType(Type conversionType, IFormatProvider provider)
		{
			return Convert.ChangeType(value, conversionType, provider);
		}
	}
}
