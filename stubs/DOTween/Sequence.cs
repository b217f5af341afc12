// Stand-in for DOTween's DG.Tweening.Sequence: tweens placed on one timeline, played together.
using System;
using System.Collections.Generic;

namespace DG.Tweening
{
	public sealed class Sequence : Tween
	{
		private readonly List<KeyValuePair<float, Tween>> children = new List<KeyValuePair<float, Tween>>();
		private float lastInsertTime;

		internal Sequence()
		{
			easeType = Ease.Linear;
		}

		internal override float Duration
		{
			get
			{
				float duration = 0f;
				foreach (KeyValuePair<float, Tween> child in children)
				{
					duration = Math.Max(duration, child.Key + child.Value.delay + child.Value.FullDuration);
				}
				return duration;
			}
		}

		internal void Insert(float atTime, Tween tween)
		{
			DOTween.Detach(tween);
			tween.inSequence = true;
			lastInsertTime = atTime;
			children.Add(new KeyValuePair<float, Tween>(atTime, tween));
		}

		internal void AppendTween(Tween tween)
		{
			Insert(Duration, tween);
		}

		internal void JoinTween(Tween tween)
		{
			Insert(lastInsertTime, tween);
		}

		internal override void Apply(float position)
		{
			float duration = Duration;
			float time = EaseFunctions.Evaluate(easeType, position) * duration;
			foreach (KeyValuePair<float, Tween> child in children.ToArray())
			{
				// A completed child ignores any later GoTo, so a looping sequence does not replay
				// its children, unlike DOTween's.
				child.Value.GoTo(Math.Min(time, duration) - child.Key - child.Value.delay);
				if (position >= 1f && !child.Value.IsComplete)
				{
					child.Value.GoTo(child.Value.FullDuration);
				}
			}
		}
	}
}
