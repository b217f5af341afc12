// Stand-in for DOTween's DG.Tweening.Ease, with the easing functions it names.
using System;

namespace DG.Tweening
{
	/// <summary>
	/// Only five of DOTween's many eases are defined here.
	/// </summary>
	public enum Ease
	{
		Linear,
		OutQuad,
		OutCubic,
		InExpo,
		InOutCirc,
	}

	internal static class EaseFunctions
	{
		public static float Evaluate(Ease ease, float t)
		{
			switch (ease)
			{
				case Ease.OutQuad:
					return t * (2f - t);
				case Ease.OutCubic:
					float u = t - 1f;
					return u * u * u + 1f;
				case Ease.InExpo:
					return t <= 0f ? 0f : (float)Math.Pow(2, 10 * (t - 1f));
				case Ease.InOutCirc:
					if (t < 0.5f)
					{
						return (1f - (float)Math.Sqrt(1f - 4f * t * t)) / 2f;
					}
					float v = 2f * t - 2f;
					return ((float)Math.Sqrt(1f - v * v) + 1f) / 2f;
				default:
					return t;
			}
		}
	}
}
