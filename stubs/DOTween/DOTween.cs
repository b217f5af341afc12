// Stand-in for DOTween's DG.Tweening.DOTween: makes tweens and plays them, stepping all that are active once a frame.
using System;
using System.Collections.Generic;
using DG.Tweening.Core;

namespace DG.Tweening
{
	public static class DOTween
	{
		public static float timeScale = 1f;

		private static readonly List<Tween> activeTweens = new List<Tween>();

		public static Tweener To(DOGetter<float> getter, DOSetter<float> setter, float endValue, float duration)
		{
			return Add(new TweenerCore<float>(getter, setter, endValue, duration, (a, b, t) => a + (b - a) * t));
		}

		public static Tweener To(DOGetter<int> getter, DOSetter<int> setter, int endValue, float duration)
		{
			return Add(new TweenerCore<int>(getter, setter, endValue, duration, (a, b, t) => (int)Math.Round(a + (b - a) * t)));
		}

		public static Tweener To(DOSetter<float> setter, float startValue, float endValue, float duration)
		{
			return To(() => startValue, setter, endValue, duration);
		}

		public static Sequence Sequence()
		{
			return Add(new Sequence());
		}

		public static int KillAll(bool complete = false)
		{
			Tween[] tweens = activeTweens.ToArray();
			activeTweens.Clear();
			foreach (Tween tween in tweens)
			{
				if (complete)
				{
					tween.GoTo(tween.FullDuration);
				}
				tween.active = false;
			}
			return tweens.Length;
		}

		public static void Clear(bool destroy = false)
		{
			// The destroy argument is ignored, so the [DOTween] object stays. DOTween destroys
			// that object when destroy is true.
			KillAll();
			timeScale = 1f;
		}

		/// <summary>
		/// Empty, because this stub keeps no pool of spent tweens; DOTween's version empties its
		/// tween pool.
		/// </summary>
		public static void ClearCachedTweens()
		{
		}

		internal static T Add<T>(T tween) where T : Tween
		{
			activeTweens.Add(tween);
			DOTweenComponent.Ensure();
			return tween;
		}

		internal static void Detach(Tween tween)
		{
			activeTweens.Remove(tween);
		}

		// Steps every active tween by one frame's time (Time.deltaTime, already scaled by Unity's time scale).
		internal static void Update(float deltaTime)
		{
			float step = deltaTime * timeScale;
			foreach (Tween tween in activeTweens.ToArray())
			{
				tween.Advance(step);
				if (!tween.active || tween.IsComplete)
				{
					tween.active = false;
					activeTweens.Remove(tween);
				}
			}
		}
	}
}
