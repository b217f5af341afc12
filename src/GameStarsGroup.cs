using System.Collections;
using System.Collections.Generic;
using blackcomb.client.services.match;
using UnityEngine;

// Shows the quest's stars after a match: earned ones lit, those earned in this match lit one by one,
// then hands on to the screen.
public class GameStarsGroup : MonoBehaviour
{
	public GameObject[] stars;

	public GameObject[] litStars;

	public float starDelay = 0.5f;

	private void OnEnable()
	{
		StartCoroutine(ShowStars());
	}

	private IEnumerator ShowStars()
	{
		List<StarRewardResult> starRewards = BlackcombOnlineManager.Instance.Client.MatchClient.MatchEndInfo.StarRewards;
		for (int i = 0; i < stars.Length; i++)
		{
			stars[i].SetActive(i < starRewards.Count);
			litStars[i].SetActive(i < starRewards.Count && starRewards[i].State == StarRewardState.PreviouslyUnlocked);
		}

		for (int i = 0; i < starRewards.Count && i < litStars.Length; i++)
		{
			if (starRewards[i].State == StarRewardState.NewlyUnlocked)
			{
				yield return new WaitForSeconds(starDelay);
				litStars[i].SetActive(true);
			}
		}

		yield return new WaitForSeconds(starDelay);
		GameStarsScreen screen = GetComponentInParent<GameStarsScreen>();
		if (screen != null)
		{
			screen.Proceed();
		}
	}
}
