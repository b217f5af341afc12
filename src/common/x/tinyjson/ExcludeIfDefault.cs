using System;

namespace common.x.tinyjson
{
	/// <summary>
	/// Leaves a member out of the encoded text while it holds its type's default value,
	/// or the value given here.
	/// </summary>
	[AttributeUsage(AttributeTargets.Field | AttributeTargets.Property)]
	public sealed class ExcludeIfDefault : Attribute
	{
		public readonly object DefaultValue;
		public readonly bool HasDefaultValue;

		public ExcludeIfDefault()
		{
		}

		public ExcludeIfDefault(object defaultValue)
		{
			DefaultValue = defaultValue;
			HasDefaultValue = true;
		}
	}
}
