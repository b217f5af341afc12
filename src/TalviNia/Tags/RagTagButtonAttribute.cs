using System;

namespace TalviNia.Tags
{
	// Calls the method when the tagged child of the same name is clicked.
	[AttributeUsage(AttributeTargets.Method, AllowMultiple = true, Inherited = true)]
	public class RagTagButtonAttribute : Attribute
	{
		public string Tag { get; private set; }

		public RagTagButtonAttribute(string tag)
		{
			Tag = tag;
		}
	}
}
