using System;
using Lornetro;
using UnityEngine;

// Shows how many skulls (quest objectives met) the player holds in a world, out of all its quests give.
public class WorldProgress : MonoBehaviour
{
	[SerializeField]
	private UILabel progressLabel;

	[SerializeField]
	private UIRect fadedRect;

	// Counts the skulls of the world's quests at that difficulty (all difficulties when it is empty).
	public static void GetSkullProgress(SimWorldDefinition worldDef, string difficulty, out int skullsCount, out int totalSkulls)
	{
		skullsCount = 0;
		totalSkulls = 0;
		if (worldDef == null || worldDef.Difficulties == null)
		{
			return;
		}

		foreach (SimWorldDifficultyDefinition worldDifficulty in worldDef.Difficulties)
		{
			if (worldDifficulty == null || (!string.IsNullOrEmpty(difficulty) && !string.Equals(worldDifficulty.difficulty, difficulty, StringComparison.OrdinalIgnoreCase)))
			{
				continue;
			}

			foreach (SimTunableObject item in worldDifficulty.Events)
			{
				SimQuestDefinition quest = item as SimQuestDefinition;
				if (quest == null)
				{
					continue;
				}

				totalSkulls += blackcomb.client.services.BlackcombQuestClient.SKULLS_PER_CAMPAIGN_QUEST;
				bool obj1, obj2, obj3;
				BlackcombOnlineManager.Instance.Client.QuestClient.GetObjectives(quest.id, out obj1, out obj2, out obj3);
				skullsCount += (obj1 ? 1 : 0) + (obj2 ? 1 : 0) + (obj3 ? 1 : 0);
			}
		}
	}

	public void SetWorld(SimWorldDefinition worldDef)
	{
		if (progressLabel == null)
		{
			return;
		}

		if (worldDef == null)
		{
			progressLabel.text = string.Empty;
			return;
		}

		int skullsCount;
		int totalSkulls;
		GetSkullProgress(worldDef, null, out skullsCount, out totalSkulls);
		progressLabel.text = skullsCount + " / " + totalSkulls;
	}

	public void SetAlpha(float alpha)
	{
		if (fadedRect == null)
		{
			fadedRect = GetComponent<UIRect>();
		}
		if (fadedRect != null)
		{
			fadedRect.alpha = alpha;
		}
	}
}
