using System;

namespace TalviNia.Tags
{
	// Binds a field to the tagged child of the same name: a GameObject, its
	// Transform, or a component on it.
	[AttributeUsage(AttributeTargets.Field | AttributeTargets.Property, AllowMultiple = false, Inherited = true)]
	public class RagTagAttribute : Attribute
	{
		public string Tag { get; private set; }

		public RagTagAttribute(string tag)
		{
			Tag = tag;
		}
	}
}
