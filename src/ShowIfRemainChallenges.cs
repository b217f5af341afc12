/*
 * Plays a TweenAlpha on the same object depending on whether any daily challenges are still
 * unrewarded. The check runs on enable and again each time the challenges client raises
 * OnRewardComplete. The handler is attached only while the component is enabled and a game account
 * exists.
 */
using UnityEngine;

[RequireComponent(typeof(TweenAlpha))]
public class ShowIfRemainChallenges : MonoBehaviour
{
	[SerializeField]
	private bool showIfRemain;

	private TweenAlpha tweener;

	private void Awake()
	{
		tweener = GetComponent<TweenAlpha>();
	}

	private void OnEnable()
	{
		if (GameAccountManager.Exists)
		{
			BlackcombOnlineManager.Instance.Client.ChallengesClient.OnRewardComplete += DailyChallengesUpdated;
			DailyChallengesUpdated();
		}
	}

	private void OnDisable()
	{
		if (GameAccountManager.Exists)
		{
			BlackcombOnlineManager.Instance.Client.ChallengesClient.OnRewardComplete -= DailyChallengesUpdated;
		}
	}

	/// <summary>
	/// When showIfRemain is true, remaining challenges play the tween in reverse and no remaining
	/// challenges play it forward; when false, the two directions swap.
	/// </summary>
	private void DailyChallengesUpdated()
	{
		if (IsRemainingChallenges())
		{
			if (showIfRemain)
			{
				tweener.PlayReverse();
			}
			else
			{
				tweener.PlayForward();
			}
		}
		else if (showIfRemain)
		{
			tweener.PlayForward();
		}
		else
		{
			tweener.PlayReverse();
		}
	}

	private bool IsRemainingChallenges()
	{
		blackcomb.client.services.dailyChallenges.DailyChallengesClient dailyChallengesClient = BlackcombOnlineManager.Instance.Client.ChallengesClient.DailyChallengesClient;
		// Challenges remain whenever the rewarded count differs from the total, for example 2 of 3
		// rewarded.
		return dailyChallengesClient.RewardedChallenges.Count != dailyChallengesClient.DailyChallengesCount;
	}
}
