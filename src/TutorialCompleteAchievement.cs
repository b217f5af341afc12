/*
 * Behaviour-tree node that finishes a tutorial achievement quest. If the quest for achievementId
 * is already cleared on the first tick, it completes at once. Otherwise it disables input and
 * starts a coroutine on AchievementsHandler that ends the quest and waits for the match end. It
 * returns running until that coroutine sets achievementComplete, then re-enables input.
 */
using UnityEngine;
using System.Collections;
using BTree;

public class TutorialCompleteAchievement : BehaviourTreeNode
{
	private bool startCoroutine = false;
	private bool achievementComplete = false;

	public int achievementId = 1000000;

	// Constructor
	public TutorialCompleteAchievement() : base()
	{
	}

	private IEnumerator CompleteAchievement ()
	{
		MatchClientManager.Instance.EndAchievementQuest(achievementId);

		// Yields one frame at a time while MatchClientManager still waits for the match end, so
		// the node cannot finish before that.
		while(MatchClientManager.Instance.WaitingForMatchEnd)
		{
			yield return null;
		}

		achievementComplete = true;
	}

	public override STATUS Tick (BehaviourTree behaviourTree)
	{
		if (BlackcombTutorialManager.isVerbose)
		{
		}

		if(!startCoroutine && BlackcombOnlineManager.Instance.Client.QuestClient.IsCleared(achievementId))
		{
			return STATUS.STATE_COMPLETE;
		}

		if(!startCoroutine)
		{
			AchievementsHandler.Instance().StartCoroutine(CompleteAchievement());
			startCoroutine = true;
			BlackcombServiceLocator.Get<BlackcombInputManager>().EnableInput(false);
		}

		//If the target achievement is not complete yet we keep running
		if(!achievementComplete)
		{
			return STATUS.STATE_RUNNING;
		}
		BlackcombServiceLocator.Get<BlackcombInputManager>().EnableInput(true);
		startCoroutine = false;

		return STATUS.STATE_COMPLETE;
	}

}
