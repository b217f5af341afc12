/*
 * Optionally sets a gameplay speed index through TimeManager. It then either restores the standard
 * gameplay speed or writes timeScale directly to Unity's Time.timeScale. A missing TimeManager
 * skips those calls silently, and the node still completes.
 */
using BTree;
using Lornetro;
using Game.UI;


public class TutorialScaleTimeNode : BehaviourTreeNode
{
	public bool restoreStandardGameSpeed = false;
	public bool setGameplaySpeedIndex = false;
	public int gameplaySpeedIndex = 0;
	public float timeScale = 1.0f;

	public override STATUS Tick (BehaviourTree behaviourTree)
	{
		if (BlackcombTutorialManager.isVerbose)
		{
			Logger.DebugFormat("TutorialScaleTimeNode: restore?{0}, timeScale {1}", restoreStandardGameSpeed, timeScale);
		}

		// This runs before the restore-or-scale branch, so when restoreStandardGameSpeed is also
		// set, the resume call comes after the index change.
		if (setGameplaySpeedIndex == true)
		{
			TimeManager timeManager = ServiceLocator.Get<TimeManager>();
			if (timeManager != null)
			{
				timeManager.SetGameplaySpeedIndex(gameplaySpeedIndex);
			}
		}

		if (restoreStandardGameSpeed)
		{
			TimeManager timeManager = ServiceLocator.Get<TimeManager>();
			if (timeManager != null)
			{
				timeManager.ResumeStandardGameplaySpeed();
			}
		}
		else
		{
			// This bypasses TimeManager: for example, a timeScale of 0 freezes Unity's scaled time
			// and 0.5 halves it.
			UnityEngine.Time.timeScale = timeScale;
		}
		
		return STATUS.STATE_COMPLETE;
	}
}
