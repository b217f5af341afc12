/*
 * Shows a badge on a world entry when the world offers something new. That can be any new
 * difficulty, an uncleared first quest of an event world once dungeons are unlocked, or an unseen
 * BNW notification for a regular dungeon. It refreshes only when the notification service raises
 * onWorldSetup with a world definition.
 */
using blackcomb.common.services.quest;
using UnityEngine;
using Lornetro;


public class WorldNotificationWidget : MonoBehaviour
{
	private UISprite sprite;
	private UILabel label;

	
	private void OnEnable()
	{
		this.sprite = base.GetComponentInChildren<UISprite> (true);
		this.label = base.GetComponentInChildren<UILabel> (true);
		Singleton<NotificationService>.Instance.onWorldSetup += this.UpdateLabel;
	}

	
	private void OnDisable()
	{
		if (Singleton<NotificationService>.Exists)
		{
			Singleton<NotificationService>.Instance.onWorldSetup -= this.UpdateLabel;
		}
	}


	private void UpdateLabel(SimWorldDefinition worldDef)
	{
		if (sprite == null || label == null)
		{
			return;
		}

		NotificationService service = Singleton<NotificationService>.Instance;
		bool newDifficulty = false;
		// The loop stops at the first new difficulty, so a later one cannot reset the flag to
		// false.
		for (int i = 0; i < worldDef.Difficulties.Count; ++i)
		{
			newDifficulty = service.IsNewDifficulty (worldDef.Difficulties [i]);
			if (newDifficulty)
			{
				break;
			}
		}

		SimQuestDefinition firstQuest = worldDef.GetFirstQuest();
		// A world without a first quest returns here and leaves the badge in its previous state,
		// even if a new difficulty was found.
		if (firstQuest == null)
		{
			return;
		}

		// check for other notifications
		switch(worldDef.QuestType)
		{
		case BlackcombQuestType.EventWorld:
			newDifficulty |= (DungeonNotificationManager.Instance.AreDungeonsUnlocked () && !firstQuest.IsCleared (BlackcombOnlineManager.Instance.Client.QuestClient));
			break;

		case BlackcombQuestType.RegularDungeon:
			if (DungeonNotificationManager.Instance.IsBNWDungeonUnlocked())
			{
				bool BNWUnlockedNotSeen = !DungeonNotificationManager.Instance.BNWNotificationSeen();
				newDifficulty |= BNWUnlockedNotSeen;
			}
			break;
		}

		this.label.gameObject.SetActive(newDifficulty);
		this.sprite.gameObject.SetActive(newDifficulty);
	}
}
