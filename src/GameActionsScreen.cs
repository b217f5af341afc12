using Lornetro;
using TalviNia.Tags;

// Class: GameActionsScreen
//
// Shown once a battle's rewards are through: the player goes back to the map
// of the quest just played, plays it again, or goes home.
//
public class GameActionsScreen : BlackcombScreen
{
	private bool actionTaken;

	public override void OnPush()
	{
		base.OnPush();
		actionTaken = false;
		ScreenManager.Instance.EnableInput();
	}

	private SimQuestDefinition PlayedQuest
	{
		get
		{
			var startInfo = BlackcombOnlineManager.Instance.Client.MatchClient.MatchStartInfo;
			return startInfo != null ? startInfo.quest : null;
		}
	}

	[RagTagButton("Continue_Btn")]
	public void OnContinue()
	{
		if (actionTaken)
			return;
		actionTaken = true;

		SimQuestDefinition quest = PlayedQuest;
		if (quest != null)
		{
			BlackcombScreenManager.GoToWorldMap(quest);
		}
		else
		{
			BlackcombScreenManager.GoToHomeScreen();
		}
	}

	[RagTagButton("Retry_Btn")]
	public void OnRetry()
	{
		if (actionTaken)
			return;

		SimQuestDefinition quest = PlayedQuest;
		if (quest == null)
			return;
		actionTaken = true;

		Singleton<ScreenTransitioner>.Instance.TransitionToMainScreen<TeamSelectionScreen>(new TeamSelectionScreenModelPayload() { screenSimDefinition = quest }, true);
	}

	[RagTagButton("Home_Btn")]
	public void OnHome()
	{
		if (actionTaken)
			return;
		actionTaken = true;

		BlackcombScreenManager.GoToHomeScreen();
	}
}
