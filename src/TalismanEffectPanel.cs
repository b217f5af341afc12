/*
 * Finds which talisman set effects are complete in a list of talismans and shows them in a fixed
 * array of effect slots. Configure rebuilds both collections on each call and then calls
 * DisplayEffects.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Lornetro;
using TalviNia.Tags;

public class TalismanEffectPanel : MonoBehaviour 
{
	[SerializeField]
	TalismanEffectSlot [] talismanEffectSlot;

	/// <summary>
	/// Running count of talismans seen per effect definition, used in Configure only.
	/// </summary>
	Dictionary<SimTalismanSetEffectDefinition,int> effectQty = new Dictionary<SimTalismanSetEffectDefinition, int> {};
	/// <summary>
	/// Completed effects in the order their sets filled, which is the order they take in the slots.
	/// </summary>
	List<SimTalismanSetEffectDefinition> activeEffects = new List<SimTalismanSetEffectDefinition>{};

	public void Configure(List<TalismanViewModel> talismanModelList)
	{
		activeEffects.Clear();
		effectQty.Clear();
		for(int i = 0; i < talismanModelList.Count; i++) 
		{	
			if(!effectQty.ContainsKey(talismanModelList[i].EffectDefinition))
			{
				effectQty.Add(talismanModelList[i].EffectDefinition,1);
			}
			else 
			{
				effectQty[talismanModelList[i].EffectDefinition] ++;			
			}
			// When the count reaches setNumber it returns to 0, so each full set counts once. For
			// example, with setNumber 2, three matching talismans count 1, 2 (added, then reset to
			// 0), then 1.
			if(effectQty[talismanModelList[i].EffectDefinition] == talismanModelList[i].EffectDefinition.setNumber)
			{
				effectQty[talismanModelList[i].EffectDefinition] = 0;
				// The second clause also holds for past and present types, so any type other than
				// future or None is added on each completed set, and one definition can be listed
				// more than once.
				if((talismanModelList[i].TalismanType == "PastPeriodCategory" || talismanModelList[i].TalismanType == "PresentPeriodCategory") && !activeEffects.Contains(talismanModelList[i].EffectDefinition) ||
				   (talismanModelList[i].TalismanType != "FuturePeriodCategory" && talismanModelList[i].TalismanType != "None"))
				{
					activeEffects.Add(talismanModelList[i].EffectDefinition);
				}
			}
		}

		DisplayEffects();
	}

	/// <summary>
	/// Extra effects beyond the slot count are not shown, and slots beyond the effect count are
	/// emptied.
	/// </summary>
	public void DisplayEffects()
	{
		for(int i = 0; i < talismanEffectSlot.Length; i++)
		{
			if(i < talismanEffectSlot.Length && i < activeEffects.Count)
			{	
				talismanEffectSlot[i].Configure(new TalismanEffectViewModel(activeEffects[i]));
			}
			else
			{
				talismanEffectSlot[i].RemoveEffect();
			}
		}
	}
}
