// Stand-in for DOTween's DG.Tweening.Tweener: a tween of one value, from its value at start to an end value.
using System;
using DG.Tweening.Core;

namespace DG.Tweening
{
	public abstract class Tweener : Tween
	{
	}

	internal class TweenerCore<T> : Tweener
	{
		private readonly DOGetter<T> getter;
		private readonly DOSetter<T> setter;
		private readonly T endValue;
		private readonly float duration;
		private readonly Func<T, T, float, T> lerp;
		private readonly Func<bool> targetGone;
		private T startValue;

		public TweenerCore(DOGetter<T> getter, DOSetter<T> setter, T endValue, float duration, Func<T, T, float, T> lerp, Func<bool> targetGone = null)
		{
			this.getter = getter;
			this.setter = setter;
			this.endValue = endValue;
			this.duration = duration;
			this.lerp = lerp;
			this.targetGone = targetGone;
		}

		internal override float Duration
		{
			get { return duration; }
		}

		internal override void Startup()
		{
			startValue = getter();
		}

		internal override void Apply(float position)
		{
			if (targetGone != null && targetGone())
			{
				active = false;
				return;
			}
			setter(lerp(startValue, endValue, EaseFunctions.Evaluate(easeType, position)));
		}
	}
}
