// Stand-in for DOTween's DG.Tweening.TweenExtensions: control of a made tween.
namespace DG.Tweening
{
	public static class TweenExtensions
	{
		public static T Play<T>(this T t) where T : Tween
		{
			t.isPlaying = true;
			return t;
		}
	}
}
