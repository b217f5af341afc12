using System;

namespace common.x.tinyjson
{
	/// <summary>
	/// Marks a public field, or a property, to be left out of encoding and decoding.
	/// </summary>
	[AttributeUsage(AttributeTargets.Field | AttributeTargets.Property | AttributeTargets.Method)]
	public sealed class Exclude : Attribute
	{
	}
}
