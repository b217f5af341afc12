/*
 * Shows a quest's three star objectives, each as a localized goal label next to a star marker. The
 * marker is active when the objective is met.
 */
using System.Collections.Generic;
using UnityEngine;

using TalviNia;

using Lornetro;

public class ObjectivesInfo : MonoBehaviour 
{
	[SerializeField]
	protected List<UILabel> objectiveLabels;

	[SerializeField]
	protected List<GameObject> objectiveStars;

	/// <summary>
	/// objectiveLabels and objectiveStars need at least three entries each. A non-null
	/// objectiveStates needs at least three entries too.
	/// </summary>
	public void Configure(SimQuestDefinition questDef, bool[] objectiveStates = null)
	{
		bool star1;
		bool star2;
		bool star3;

		// Completion comes from the online quest client, so the singleton client has to exist
		// before this runs.
		questDef.GetObjectives(BlackcombOnlineManager.Instance.Client.QuestClient, out star1, out star2, out star3);
		
		// in case of special quests
		
		if(objectiveStates != null)
		{
			// Uses OR, so the passed states can only turn a star on and never clear one the client
			// already reports as met.
			star1 |= objectiveStates[0];
			star2 |= objectiveStates[1];
			star3 |= objectiveStates[2];
		}
		
		
		// The objective's type name serves as the localization key, with the goal value put into
		// its placeholder. For example, a star1Value of 5 fills the placeholder with "5".
		objectiveLabels[0].text = LocManager.Instance.GetSubstitutedLocString(questDef.star1Type.ToString(), new string[]{"OBJECTIVE_GOAL_STRING"}, new object[]{questDef.star1Value.ToString()});
		objectiveStars[0].SetActive(star1);
		objectiveLabels[1].text = LocManager.Instance.GetSubstitutedLocString(questDef.star2Type.ToString(), new string[]{"OBJECTIVE_GOAL_STRING"}, new object[]{questDef.star2Value.ToString()});
		objectiveStars[1].SetActive(star2);
		objectiveLabels[2].text = LocManager.Instance.GetSubstitutedLocString(questDef.star3Type.ToString(), new string[]{"OBJECTIVE_GOAL_STRING"}, new object[]{questDef.star3Value.ToString()});
		objectiveStars[2].SetActive(star3);
	}
}
