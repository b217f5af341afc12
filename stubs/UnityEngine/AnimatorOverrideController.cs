// Stand-in for Unity's UnityEngine.AnimatorOverrideController: a controller whose clips are replaced by others.
using System.Collections.Generic;

namespace UnityEngine
{
	public class AnimatorOverrideController : RuntimeAnimatorController
	{
		readonly List<KeyValuePair<AnimationClip, AnimationClip>> overrides = new List<KeyValuePair<AnimationClip, AnimationClip>>();

		public AnimationClip this[AnimationClip original]
		{
			get
			{
				foreach (KeyValuePair<AnimationClip, AnimationClip> kv in overrides)
				{
					if (kv.Key == original)
						return kv.Value;
				}
				return null;
			}
			set
			{
				int i = overrides.FindIndex(kv => kv.Key == original);
				KeyValuePair<AnimationClip, AnimationClip> entry = new KeyValuePair<AnimationClip, AnimationClip>(original, value);
				if (i < 0)
					overrides.Add(entry);
				else
					overrides[i] = entry;
			}
		}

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
