using System;

namespace TalviNia.Tags
{
	// Calls the method from the named EventDelegate list (e.g. "onChange") of
	// the given component on the tagged child.
	[AttributeUsage(AttributeTargets.Method, AllowMultiple = true, Inherited = true)]
	public class RagTagEventAttribute : Attribute
	{
		public string Tag { get; private set; }
		public Type ComponentType { get; private set; }
		public string EventName { get; private set; }

		public RagTagEventAttribute(string tag, Type componentType, string eventName)
		{
			Tag = tag;
			ComponentType = componentType;
			EventName = eventName;
		}
	}
}
