// Stand-in for Unity's UnityEngine.AnimatorOverrideController: a controller whose clips are replaced by others.
using System.Collections.Generic;

namespace UnityEngine
{
	public class AnimatorOverrideController : RuntimeAnimatorController
	{
		readonly List<KeyValuePair<AnimationClip, AnimationClip>> overrides = new List<KeyValuePair<AnimationClip, AnimationClip>>();

		public int overridesCount
		{
			get { return overrides.Count; }
		}

		public void GetOverrides(List<KeyValuePair<AnimationClip, AnimationClip>> overrides)
		{
			overrides.Clear();
			overrides.AddRange(this.overrides);
		}
	}
}
