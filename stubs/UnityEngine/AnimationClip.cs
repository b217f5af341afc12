// Stand-in for Unity's UnityEngine.AnimationClip: a clip's name, length and events.
using System.Collections.Generic;

namespace UnityEngine
{
	public sealed class AnimationClip : Object
	{
		readonly List<AnimationEvent> clipEvents = new List<AnimationEvent>();

		public float length { get; set; }

		public AnimationEvent[] events
		{
			get { return clipEvents.ToArray(); }
			set
			{
				clipEvents.Clear();
				clipEvents.AddRange(value);
			}
		}
	}
}
