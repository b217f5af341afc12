using System;
using Lornetro;
using TalviNia.Tags;
using UnityEngine;

// Class: CharacterStatsPanel
//
// A character's stats (HP, ATK, DEF, AP, MR, SP; with the talismans given,
// their stats added) and, for the player's own character, its power-up and
// evolve buttons and the notifications that hang on them through
// onCharacterUpdate.
//
public class CharacterStatsPanel : InventoryBasePanel
{
	[RagTag("HP_Label")] private UILabel hpLabel;
	[RagTag("ATK_Label")] private UILabel atkLabel;
	[RagTag("DEF_Label")] private UILabel defLabel;
	[RagTag("AP_Label")] private UILabel apLabel;
	[RagTag("MR_Label")] private UILabel mrLabel;
	[RagTag("SP_Label")] private UILabel spLabel;
	[RagTag("Cost_Label")] private UILabel costLabel;

	public event Action<PlayerCharacterViewModel> onCharacterUpdate;

	private CharacterViewModel model;

	public PlayerCharacterViewModel GetPlayerCharacterViewModel()
	{
		return model as PlayerCharacterViewModel;
	}

	public void Configure(CharacterViewModel model, SimTalismanDefinition[] talismans = null)
	{
		this.model = model;
		gameObject.SetActive(true);

		int hp = model.HP, atk = model.ATK, def = model.DEF, ap = model.AP, mr = model.MR, sp = model.SP;
		if (talismans != null)
		{
			foreach (SimTalismanDefinition talisman in talismans)
			{
				if (talisman == null)
					continue;
				hp += talisman.hp;
				atk += talisman.atk;
				def += talisman.def;
				ap += talisman.ap;
				mr += talisman.mr;
				sp += talisman.sp;
			}
		}

		SetLabel(hpLabel, hp);
		SetLabel(atkLabel, atk);
		SetLabel(defLabel, def);
		SetLabel(apLabel, ap);
		SetLabel(mrLabel, mr);
		SetLabel(spLabel, sp);
		SetLabel(costLabel, model.PartyCost);

		RefreshEvolveNotification();
	}

	private static void SetLabel(UILabel label, int value)
	{
		if (label != null)
		{
			label.text = value.ToString();
		}
	}

	// The player's own character is powered up and evolved from its stats.
	[RagTagButton("PowerUp_Btn")]
	public void OnPowerUpClick()
	{
		PlayerCharacterViewModel character = GetPlayerCharacterViewModel();
		if (character != null)
		{
			ScreenManager.Instance.PushScreen<PowerUpScreen>("PowerUpScreen").InitializeScreen(character);
		}
	}

	[RagTagButton("Evolve_Btn")]
	public void OnEvolveClick()
	{
		PlayerCharacterViewModel character = GetPlayerCharacterViewModel();
		if (character != null)
		{
			ScreenManager.Instance.PushScreen<EvolveScreen>("EvolveScreen").InitializeScreen(character, RefreshEvolveNotification);
		}
	}

	// Tells the notifications on this panel that the character may have changed.
	public void RefreshEvolveNotification()
	{
		PlayerCharacterViewModel playerModel = GetPlayerCharacterViewModel();
		if (playerModel != null && onCharacterUpdate != null)
		{
			onCharacterUpdate(playerModel);
		}
	}
}
