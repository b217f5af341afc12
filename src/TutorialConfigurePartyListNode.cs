/*
 * Match test and list hook for the party screen's scrollable-list scan. An element matches only if
 * it is an unselected CharacterListElement of agent type Ally (with showAllies) or else Eddie
 * (with showEddies). showAllies wins when both are set, and with neither set nothing matches. Only
 * the first match counts, and no match fails the node.
 */
using UnityEngine;
using BTree;
using Lornetro;

public class TutorialConfigurePartyListNode : TutorialConfigureScrollableListNode
{
	// Show allies?
	public bool showAllies = false;

	// Show eddies?
	public bool showEddies = false;

    public bool showOneOnly = false;

    // Block long press
    public bool allowLongPress = true;

	// Constructor
    public TutorialConfigurePartyListNode()
        : base()
	{
	}
	
	override protected bool EvaluateObject(object listObject)
	{
		if (hasFoundAny)
		{
			return false;
		}

		CharacterListElement listElem = listObject as CharacterListElement;
		if (listElem == null)
		{
			return false;
		}

		if (showAllies)
		{
			return !listElem.CharModel.selected && (listElem.CharModel.pCharModel.AgentType == SimAgentTypes.Ally);
		} else if (showEddies)
		{
			return !listElem.CharModel.selected && (listElem.CharModel.pCharModel.AgentType == SimAgentTypes.Eddie);
		}
		return false;
	}

    override protected void HandleScrollableList(ScrollableList scrollableList)
    {
        if (scrollableList != null)
        {
            // A direct cast is used, so the found list must be a TeamSelectScrollableList. Long
            // press is blocked exactly when allowLongPress is false.
            TeamSelectScrollableList teamSelectScrollableList = (TeamSelectScrollableList)scrollableList;
            teamSelectScrollableList.pressBlockedOverride = !allowLongPress;
        }
    }

	override protected STATUS GetStatus()
	{
		if (hasFoundAny)
		{
			return STATUS.STATE_COMPLETE;
		}
		return STATUS.STATE_FAILED;
	}
}
