// Stand-in for JsonFx's JsonFx.Json.JsonIgnoreAttribute: the member is left out of reading and writing.
using System;

namespace JsonFx.Json
{
	[AttributeUsage(AttributeTargets.Property | AttributeTargets.Field)]
	public class JsonIgnoreAttribute : Attribute
	{
	}
}
