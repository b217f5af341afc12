/*
 * Encoder switches; as [Flags], values combine with bitwise OR.
 */
using System;

namespace common.x.tinyjson
{
	[Flags]
	public enum EncodeOptions
	{
		None = 0,
		NoTypeHints = 2,
		IncludePublicProperties = 4,
		EnforceHierarchyOrder = 8
	}
}
