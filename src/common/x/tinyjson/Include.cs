using System;

namespace common.x.tinyjson
{
	/// <summary>
	/// Marks a non-public field, or a property, to be encoded and decoded.
	/// </summary>
	[AttributeUsage(AttributeTargets.Field | AttributeTargets.Property)]
	public sealed class Include : Attribute
	{
	}
}
