// Stand-in for DOTween's DG.Tweening.ShortcutExtensions: tweens of a Transform. A tween whose Transform is destroyed stops.
using UnityEngine;

namespace DG.Tweening
{
	public static class ShortcutExtensions
	{
		/// <summary>
		/// DOTween's DOMove also takes an optional snapping flag, which this stub lacks.
		/// </summary>
		public static Tweener DOMove(this Transform target, Vector3 endValue, float duration)
		{
			return DOTween.Add(new TweenerCore<Vector3>(() => target.position, x => target.position = x, endValue, duration, Vector3.LerpUnclamped, () => target == null));
		}

		public static Tweener DOScale(this Transform target, float endValue, float duration)
		{
			return DOTween.Add(new TweenerCore<Vector3>(() => target.localScale, x => target.localScale = x, new Vector3(endValue, endValue, endValue), duration, Vector3.LerpUnclamped, () => target == null));
		}

		public static Tweener DORotate(this Transform target, Vector3 endValue, float duration, RotateMode mode = RotateMode.Fast)
		{
			return DOTween.Add(new TweenerCore<Vector3>(() => target.eulerAngles, x => target.rotation = Quaternion.Euler(x), endValue, duration, EulerLerp(mode), () => target == null));
		}

		public static Tweener DOLocalRotate(this Transform target, Vector3 endValue, float duration, RotateMode mode = RotateMode.Fast)
		{
			return DOTween.Add(new TweenerCore<Vector3>(() => target.localEulerAngles, x => target.localRotation = Quaternion.Euler(x), endValue, duration, EulerLerp(mode), () => target == null));
		}

		// Fast turns each axis the short way round; FastBeyond360 goes through every degree between the two values.
		private static System.Func<Vector3, Vector3, float, Vector3> EulerLerp(RotateMode mode)
		{
			if (mode == RotateMode.FastBeyond360)
			{
				return Vector3.LerpUnclamped;
			}
			return (from, to, t) => new Vector3(
				from.x + Mathf.DeltaAngle(from.x, to.x) * t,
				from.y + Mathf.DeltaAngle(from.y, to.y) * t,
				from.z + Mathf.DeltaAngle(from.z, to.z) * t);
		}
	}
}
