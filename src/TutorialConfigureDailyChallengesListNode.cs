/*
 * Match test for the scrollable-list scan: it accepts a ChallengeListElement whose SimDefId equals
 * itemDefIdToShow and rejects everything once hasFoundAny is set, so at most one element is
 * handled.
 */
using UnityEngine;
using BTree;
using Lornetro;

public class TutorialConfigureDailyChallengesListNode : TutorialConfigureScrollableListNode
{
	// Inputs
	public int itemDefIdToShow;

	// Constructor
	public TutorialConfigureDailyChallengesListNode() : base()
	{
	}

	override protected bool EvaluateObject(object listObject)
	{
		if (hasFoundAny)
		{
			return false;
		}

		ChallengeListElement listElem = listObject as ChallengeListElement;
		if (listElem == null)
		{
			return false;
		}

		return (listElem.viewModel.SimDefId == itemDefIdToShow);
	}
}
