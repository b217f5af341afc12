// Stand-in for DOTween's DG.Tweening.Core.DOTweenComponent: the object whose Update steps every tween once a frame.
using UnityEngine;

namespace DG.Tweening.Core
{
	public class DOTweenComponent : MonoBehaviour
	{
		private static DOTweenComponent instance;

		internal static void Ensure()
		{
			if (instance == null)
			{
				var go = new GameObject("[DOTween]");
				DontDestroyOnLoad(go);
				instance = go.AddComponent<DOTweenComponent>();
			}
		}

		private void Update()
		{
			DOTween.Update(Time.deltaTime);
		}
	}
}
