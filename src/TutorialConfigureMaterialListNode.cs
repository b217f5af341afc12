/*
 * Match test for the scrollable-list scan over material elements or, when isTalismanList is set,
 * talisman elements. With showFirst, an element whose item quantity is above zero matches even if
 * its def id differs. Otherwise its def id must equal itemDefIdToShow. hasFoundAny stops matching
 * after the first hit, and GetStatus turns a miss into failure instead of the base class's
 * complete.
 */
using UnityEngine;
using BTree;
using Lornetro;

public class TutorialConfigureMaterialListNode : TutorialConfigureScrollableListNode
{
	// Inputs
	public int itemDefIdToShow;

	public bool showFirst = false;

	// Is talisman list
	public bool isTalismanList = false;

	// Constructor
	public TutorialConfigureMaterialListNode() : base()
	{
	}
	
	override protected bool EvaluateObject(object listObject)
	{
		if (hasFoundAny)
		{
			return false;
		}

		if (!isTalismanList)
		{
			MaterialListElement listElem = listObject as MaterialListElement;
			if (listElem == null)
			{
				return false;
			}
			if(showFirst && listElem.MaterialModel.materialModel.ItemDTO.quantity > 0)
			{
				return true;
			}
			return (listElem.MaterialModel.materialModel.ItemDefId == itemDefIdToShow);
		} else
		{
			TalismanListElement listElem = listObject as TalismanListElement;
			if (listElem == null)
			{
				return false;
			}
			if(showFirst && listElem.TalismanModel.pTalismanModel.ItemDTO.quantity > 0)
			{
				return true;
			}
			return (listElem.TalismanModel.pTalismanModel.ItemDefId == itemDefIdToShow);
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
