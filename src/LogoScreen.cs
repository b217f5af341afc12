/*
 * Shows the logo for at least one second, then enables a child alpha tween. When the tween
 * finishes, it waits another second, plays the tween in reverse and loads TempMainMenu
 * asynchronously once the reverse ends.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.SceneManagement;

public class LogoScreen : MonoBehaviour
{
	private UISprite logoSprite;

	private TweenAlpha tweenAlpha;
	
	void Awake()
	{
		tweenAlpha = GetComponentInChildren<TweenAlpha>();
		tweenAlpha.AddOnFinished(PushLandingScene);
	}

	IEnumerator Start ()
	{
		float minimumLogoScreenTimeInSeconds = 1.0f;

		yield return new WaitForSeconds(minimumLogoScreenTimeInSeconds);

		tweenAlpha.enabled = true;
	}

	void PushLandingScene()
	{ 
		StartCoroutine(LoadLevelDelay());
	}

	IEnumerator LoadLevelDelay()
	{
		yield return new WaitForSeconds(1f);

		tweenAlpha.AddOnFinished(TransitionToNextScene);
		tweenAlpha.PlayReverse();
	}

	void TransitionToNextScene()
	{
		SceneManager.LoadSceneAsync("TempMainMenu");
	}

}
