/*
 * Fills the inventory's ability slots and talisman-effect slots from a character view model, and
 * routes slot clicks to an optional ability info panel. Each Configure overload first closes the
 * info panel. It then walks the ability slots and picks an id for each by the slot's type. A slot
 * with a zero id is Reset, and any other slot is configured with a new view model and a click
 * handler. The shared label is then retitled for a special or a passive ability. DisablePanel also
 * closes the info panel before the base class hides the panel.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using TalviNia.Tags;

using Lornetro;

public class InventorySkillStatsPanel : InventoryBasePanel 
{
	/// <summary>
	/// Ability slots keyed by their Type; every entry needs a Type handled by the switch in
	/// Configure.
	/// </summary>
	[SerializeField]
	List<AbilitySlot> abilitySlots;

	/// <summary>
	/// Slots for talisman set effects, filled by index in the player overload and always reset in
	/// the plain overload.
	/// </summary>
	[SerializeField]
	List<AbilitySlot> talismanAbilitySlots;
	
	/// <summary>
	/// Optional; every use is guarded by a null check.
	/// </summary>
	[SerializeField]
	protected AbilityInfoPanel abilityinfoPanel;

	[RagTag("Special_Label")]
	UILabel specialLabel;

	/// <summary>
	/// pLocked and fLocked lock only the past and future slots; the present slots are always built
	/// unlocked.
	/// </summary>
	public void Configure(PlayerCharacterViewModel cModel, bool pLocked, bool fLocked)
	{
		if(abilityinfoPanel != null) abilityinfoPanel.Close();

		int bPast = cModel.BasicAbilityPastId;
		int bPresent = cModel.BasicAbilityPresentId;
		int bFuture = cModel.BasicAbilityFutureId;
		int ePast = cModel.EnergyAbilityPastId;
		int ePresent = cModel.EnergyAbilityPresentId;
		int eFuture = cModel.EnergyAbilityFutureId;
		int special = cModel.SpecialAbility;
		int passive = cModel.PassiveAbility;
		
		// Declared outside the loop, so a slot type the switch doesn't match keeps the model from
		// the previous slot.
		CharacterAbilityViewModel abilityModel = null;
		
		bool isSpecialAbility =false;
		bool isPassiveAbility = false;
		
		for(int i = 0; i < abilitySlots.Count; i++)
		{
			switch(abilitySlots[i].Type)
			{
				case AbilitySlot.AbilitySlotType.BASIC_PAST:
					abilityModel = bPast != 0? new CharacterAbilityViewModel(bPast, cModel.GetAbilityLevel(SimAbilityIndex.BasicPast), pLocked, SimTimePeriods.Past) : null;
					break;
				case AbilitySlot.AbilitySlotType.BASIC_PRESENT:
					abilityModel = bPresent != 0? new CharacterAbilityViewModel(bPresent, cModel.GetAbilityLevel(SimAbilityIndex.BasicPresent), false, SimTimePeriods.Present) : null;
					break;
				case AbilitySlot.AbilitySlotType.BASIC_FUTURE:
					abilityModel = bFuture != 0? new CharacterAbilityViewModel(bFuture, cModel.GetAbilityLevel(SimAbilityIndex.BasicFuture), fLocked, SimTimePeriods.Future) : null;
					break;
				case AbilitySlot.AbilitySlotType.ENERGY_PAST:
					abilityModel = ePast != 0? new CharacterAbilityViewModel(ePast, cModel.GetAbilityLevel(SimAbilityIndex.EnergyPast), pLocked, SimTimePeriods.Past) : null;
					break;
				case AbilitySlot.AbilitySlotType.ENERGY_PRESENT:
					abilityModel = ePresent != 0? new CharacterAbilityViewModel(ePresent, cModel.GetAbilityLevel(SimAbilityIndex.EnergyPresent), false, SimTimePeriods.Present) : null;
					break;
				case AbilitySlot.AbilitySlotType.ENERGY_FUTURE:
					abilityModel = eFuture != 0 ? new CharacterAbilityViewModel(eFuture, cModel.GetAbilityLevel(SimAbilityIndex.EnergyFuture), fLocked, SimTimePeriods.Future) : null;
					break;
				case AbilitySlot.AbilitySlotType.SPECIAL:
					abilityModel = null;
					// A nonzero special id wins; otherwise the passive id is shown at a fixed
					// level of 1.
					if(special != 0 ) { abilityModel = new CharacterAbilityViewModel(special, cModel.GetAbilityLevel(SimAbilityIndex.Special), false, SimTimePeriods.Present); isSpecialAbility = true;}
					// The passive flag is set whenever no special id exists, even when the passive
					// id is also zero. In that case the slot is Reset but the label still reads
					// passive.
					if(abilityModel == null) { abilityModel = (abilityModel == null && passive != 0) ? new CharacterAbilityViewModel(passive, 1, false, SimTimePeriods.Present): abilityModel; isPassiveAbility = true;}
					break;
			}

			// Checked on every iteration, so once a flag is set the label is rewritten for each
			// later slot.
			if(isSpecialAbility)
			{
				specialLabel.text = TalviNia.LocManager.Instance.GetLocString("UI_COMMON_SPECIAL_ABILITY");
			}

			if(isPassiveAbility)
			{
				specialLabel.text = TalviNia.LocManager.Instance.GetLocString("UI_COMMON_PASSIVE_ABILITY");
			}


			if(abilityModel != null)
			{
				if(abilityModel != null) abilitySlots[i].Configure(abilityModel, OnClickCharacterAbility);
			}
			else
			{
				abilitySlots[i].Reset();
			}
		}


		// Only effects in the past and present categories are asked for. Effect j goes to slot j,
		// and any slot beyond the list's count is Reset.
		List<SimTalismanSetEffectDefinition> talismanSetEffects = cModel.GetActiveTalismanEffects(new List<string>(){"PastPeriodCategory", "PresentPeriodCategory"});

		for(int j = 0; j < talismanAbilitySlots.Count; j++)
		{
			AbilityViewModel abilityModel2;
			if(j < talismanSetEffects.Count)
			{
				abilityModel2 = new AbilityViewModel(talismanSetEffects[j].instanceId, talismanSetEffects[j]);
				// An effect whose AbilityType is None leaves its slot empty rather than showing a
				// blank ability.
				if(abilityModel2 != null && abilityModel2.AbilityType!=AbilityViewModel.Type.None) talismanAbilitySlots[j].Configure(abilityModel2, OnClickAbility);
				else  talismanAbilitySlots[j].Reset();	
			}
			else
			{
				talismanAbilitySlots[j].Reset();	
			}
		}

	}


	/// <summary>
	/// This overload has no lock flags or levels, so most slots get a plain AbilityViewModel; only
	/// the passive fallback builds a CharacterAbilityViewModel.
	/// </summary>
	public void Configure(CharacterViewModel cModel)
	{
		if(abilityinfoPanel != null) abilityinfoPanel.Close();

		int bPast = cModel.BasicAbilityPastId;
		int bPresent = cModel.BasicAbilityPresentId;
		int bFuture = cModel.BasicAbilityFutureId;
		int ePast = cModel.EnergyAbilityPastId;
		int ePresent = cModel.EnergyAbilityPresentId;
		int eFuture = cModel.EnergyAbilityFutureId;
		int special = cModel.SpecialAbility;
		int passive = cModel.PassiveAbility;
		
		bool isSpecialAbility =false;
		bool isPassiveAbility = false;

		for(int i = 0; i < abilitySlots.Count; i++)
		{
			AbilityViewModel abilityModel = null;

			switch(abilitySlots[i].Type)
			{
				case AbilitySlot.AbilitySlotType.BASIC_PAST:
					abilityModel = bPast != 0? new AbilityViewModel(bPast, null) : null;
					break;
				case AbilitySlot.AbilitySlotType.BASIC_PRESENT:
					abilityModel = bPresent != 0? new AbilityViewModel(bPresent, null) : null;
					break;
				case AbilitySlot.AbilitySlotType.BASIC_FUTURE:
					abilityModel = bFuture != 0? new AbilityViewModel(bFuture, null) : null;
					break;
				case AbilitySlot.AbilitySlotType.ENERGY_PAST:
					abilityModel = ePast != 0? new AbilityViewModel(ePast, null) : null;
					break;
				case AbilitySlot.AbilitySlotType.ENERGY_PRESENT:
					abilityModel = ePresent != 0? new AbilityViewModel(ePresent, null) : null;
					break;
				case AbilitySlot.AbilitySlotType.ENERGY_FUTURE:
					abilityModel = eFuture != 0? new AbilityViewModel(eFuture, null) : null;
					break;
				case AbilitySlot.AbilitySlotType.SPECIAL:
					abilityModel = null;
					if(special != 0 ) { abilityModel = new AbilityViewModel(special, null); isSpecialAbility = true;}
					if(abilityModel == null) { abilityModel = (abilityModel == null && passive != 0) ? new CharacterAbilityViewModel(passive, 1, false, SimTimePeriods.Present): abilityModel; isPassiveAbility = true;}
					break;
			}

			if(abilityModel != null)
			{
				// Wrapping OnClickAbility as an Action of CharacterAbilityViewModel picks the
				// slot's character-model overload. Clicks from this path still reach
				// OnClickAbility, not OnClickCharacterAbility.
				if(abilityModel is CharacterAbilityViewModel ) abilitySlots[i].Configure(abilityModel as CharacterAbilityViewModel, new System.Action<CharacterAbilityViewModel>(OnClickAbility));
				else abilitySlots[i].Configure(abilityModel, OnClickAbility);
			}
			else
			{
				abilitySlots[i].Reset();
			}
		}

		if(isSpecialAbility)
		{
			specialLabel.text = TalviNia.LocManager.Instance.GetLocString("UI_COMMON_SPECIAL_ABILITY");
		}

		if(isPassiveAbility)
		{
			specialLabel.text = TalviNia.LocManager.Instance.GetLocString("UI_COMMON_PASSIVE_ABILITY");
		}

		// This overload has no talisman data, so every talisman slot is cleared.
		for(int j = 0; j < talismanAbilitySlots.Count; j++)
		{
			talismanAbilitySlots[j].Reset();	
		}
	}

	/// <summary>
	/// Virtual so that subclasses can change what a click on a slot shows.
	/// </summary>
	public virtual void OnClickCharacterAbility(CharacterAbilityViewModel abilityModel)
	{
		if(abilityinfoPanel != null) abilityinfoPanel.Configure(abilityModel);
	}

	public virtual void OnClickAbility(AbilityViewModel abilityModel)
	{
		if(abilityinfoPanel != null) abilityinfoPanel.Configure(abilityModel);
	}

	public void OnClickPassive()
	{
	}

	/// <summary>
	/// Closes the info panel first so it does not stay open over a hidden inventory panel.
	/// </summary>
	public override void DisablePanel()
	{
		if(abilityinfoPanel != null) abilityinfoPanel.Close();
		base.DisablePanel();
	}
}
