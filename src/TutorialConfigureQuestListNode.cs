/*
 * Quest-list variant of the scrollable-list scan. An element matches when its Data is a
 * SimTunableObject whose id equals questId, and only the first match counts. Instead of the
 * element itself, it highlights and stores on the blackboard the first RagTag registered as
 * "QuestElement" in the element's RagTagCollection.
 */
using UnityEngine;
using BTree;
using Lornetro;
using TalviNia.Tags;

public class TutorialConfigureQuestListNode : TutorialConfigureScrollableListNode
{
	// Inputs
	public int questId;

	// Constructor
	public TutorialConfigureQuestListNode() : base()
	{
	}

	override protected bool EvaluateObject(object listObject)
	{
		if (hasFoundAny)
		{
			return false;
		}

		QuestListElement listElem = listObject as QuestListElement;
		if (listElem == null)
		{
			return false;
		}

		SimTunableObject tunableObject = listElem.Data as SimTunableObject;
		if (tunableObject != null &&
		    tunableObject.id == questId)
		{
			return true;
		}
		return false;
	}

	override protected void HandleObject(BehaviourTree behaviourTree, BlackcombTutorialManager tutorialManager, object listObject)
	{
		RagTagCollection hudHUD = (listObject as QuestListElement).gameObject.GetComponent<RagTagCollection>();

		if (hudHUD != null)
		{
			RagTag[] rag = hudHUD.GetRegisteredTags("QuestElement");
			// With no collection or no such tag, nothing is highlighted or stored, yet the base
			// scan still counts the element as found.
			if (rag.Length > 0)
			{
				tutorialManager.HighlighObject(rag[0].gameObject, true, 0, highlightOffsetX, highlightOffsetY);
				 
				//Save reference into blackboard so that other nodes have easy access
				behaviourTree.SetBlackboardEntryByType<object>(this.m_TargetGameObject, rag[0].gameObject);
			}
		}
	}
}
