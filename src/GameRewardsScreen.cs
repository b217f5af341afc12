/*
 * Shows the post-match reward summary. It fills the coin, time, crystal and social-point labels
 * from the match loot output. It builds one card per party character whose slot sequence is under
 * the expanded limit, and tracks each card's XP bar animation. OnPush starts waits on shared
 * flags: the power-up loop audio stops and ShowSocialCharacters runs once every XP bar has
 * reported finishing, and RankUpDelegate runs once any rented troopers have been shown. Progress,
 * called from outside, first skips running XP bars, then shows the level-up overlay, then the box
 * and loot popups, and finally lets ProceedAfterLoot end the APVP match or open GameActionsScreen.
 */
using System;
using System.Collections.Generic;
using Lornetro;
using blackcomb.client;
using blackcomb.client.services.match;
using blackcomb.common.services;
using blackcomb.common.services.inspect;
using blackcomb.common.services.loot;
using blackcomb.common.services.players;
using blackcomb.common.services.quest;
using online.common.services;
using online.common.services.itemtx;
using UnityEngine;

public class GameRewardsScreen : BlackcombScreen
{
	public UILabel coinsEarnedLabel;

	public UILabel timeEarnedLabel;

	public UILabel crystalsEarnedLabel;

	[SerializeField]
	private UILabel socialPointsEarnedLabel;

	[SerializeField]
	private GameObject socialPointsEarnedContainer;

	[SerializeField]
	private GameObject starsContainer;

	[SerializeField]
	private UIGrid characterGrid;

	public UIArray characterArray;

	public GameObject socialCharacterPrefab;

	public PlayAudioSource reward1Audio;

	public PlayAudioSource reward2Audio;

	public PlayAudioSource reward3Audio;

	[SerializeField]
	private PlayAudioSource reward4Audio;

	/// <summary>
	/// Passed as the extra argument of the rank-up WaitForCondition in OnPush.
	/// </summary>
	public float rankUpDelay = 1f;

	/// <summary>
	/// Set only inside the delayed overlay callback, so it stays false for the 0.5f delay after
	/// rankUpCalled becomes true; CheckRankUp keeps returning true during that gap.
	/// </summary>
	private bool rankUpShown;

	/// <summary>
	/// Guards ShowRankUpOverlay and the level-up event so both fire at most once per push; reset in
	/// OnPush.
	/// </summary>
	private bool rankUpCalled;

	/// <summary>
	/// Becomes true once ShowSocialCharacters has run, or at once in Progress when APVP is enabled;
	/// Progress does not advance to loot until it is true.
	/// </summary>
	private bool socialCharacterShown;

	/// <summary>
	/// Computed in OnPush; when false, the rank-up wait does not wait for social characters.
	/// </summary>
	private bool hasTroopersRented;

	/// <summary>
	/// One progress animator per generated character card, each subscribed to OnFinishedXPChildren;
	/// the waits in OnPush compare this count with finishedXpChildren.
	/// </summary>
	private List<AnimateProgressFromCharacterXp> xpChildren = new List<AnimateProgressFromCharacterXp>();

	/// <summary>
	/// Incremented once per finished animation; the OnPush waits treat finishedXpChildren &gt;=
	/// xpChildren.Count as done, which is already true when the list is empty.
	/// </summary>
	private int finishedXpChildren;

	public MultipleAudioSource powerupBarsLoop;

	private bool isPvp;

	[SerializeField]
	private float socialPointsDelay = 0.5f;

	private bool isBoxReceivedShown;

	/// <summary>
	/// Grid cell width when the party list has five or fewer entries; horizontalGapTeam6 is used
	/// for six.
	/// </summary>
	[SerializeField]
	private float horizontalGapTeam5 = 163.71f;

	[SerializeField]
	private float horizontalGapTeam6 = 140f;

	/// <summary>
	/// isPvp is read by OnPush when deciding whether to show the stars container.
	/// </summary>
	public void Setup(bool isPvp)
	{
		this.isPvp = isPvp;
	}

	public override void OnPush()
	{
		base.OnPush();
		// Reset so Progress can push the box screen again for this showing.
		isBoxReceivedShown = false;
		reward1Audio.TriggerAudio();
		reward2Audio.TriggerAudio();
		reward3Audio.TriggerAudio();
		if (GameAccountManager.Exists)
		{
			BlackcombClient client = BlackcombOnlineManager.Instance.Client;
			// Stars appear only for non-PvP quests that are neither event worlds nor regular
			// dungeons; a null quest hides them.
			bool showStars = !isPvp && BlackcombOnlineManager.Instance.Client.MatchClient.MatchStartInfo.quest != null && !BlackcombQuestValidator.IsEventWorld(BlackcombOnlineManager.Instance.Client.MatchClient.MatchStartInfo.quest) && !BlackcombQuestValidator.IsRegularDungeon(BlackcombOnlineManager.Instance.Client.MatchClient.MatchStartInfo.quest);
			starsContainer.SafeSetActive(showStars);
			coinsEarnedLabel.text = client.MatchClient.LootTableOutput.Gold.DefaultQuantity.ToString();
			timeEarnedLabel.text = client.MatchClient.LootTableOutput.Stamina.Quantity.ToString();
			crystalsEarnedLabel.text = client.MatchClient.LootTableOutput.Premium.DefaultQuantity.ToString();
			socialPointsEarnedLabel.text = client.MatchClient.LootTableOutput.Social.Quantity.ToString();
			socialPointsEarnedContainer.SetActive(value: false);
			// With APVP enabled, the cards show the APVP offense team instead of the player's own
			// party.
			BlackcombPartyDTO blackcombPartyDTO = ((!Singleton<APVPMatchManager>.Instance.IsAPVPEnabled) ? client.PlayerClient.Player.partyDTO : Singleton<APVPMatchManager>.Instance.OffenseTeam);
			// Slots whose sequence is not below this limit are left out of the list.
			int expandedSequenceLimit = BlackcombOnlineManager.Instance.Client.ItemTxClient.GetExpandedSequenceLimit(1L);
			List<long> list = new List<long>();
			// Slots are checked in a fixed order, three eddie slots then three ally slots, so card
			// order follows it and empty slots are skipped. Example: limit 10 with sequences 3,
			// null, 12, 5, 7, 9 gives the list 3, 5, 7, 9.
			long? eddie1SlotSequence = blackcombPartyDTO.eddie1SlotSequence;
			if (eddie1SlotSequence.HasValue && blackcombPartyDTO.eddie1SlotSequence < expandedSequenceLimit)
			{
				eddie1SlotSequence = blackcombPartyDTO.eddie1SlotSequence;
				list.Add(eddie1SlotSequence.Value);
			}
			long? eddie2SlotSequence = blackcombPartyDTO.eddie2SlotSequence;
			if (eddie2SlotSequence.HasValue && blackcombPartyDTO.eddie2SlotSequence < expandedSequenceLimit)
			{
				eddie2SlotSequence = blackcombPartyDTO.eddie2SlotSequence;
				list.Add(eddie2SlotSequence.Value);
			}
			long? eddie3SlotSequence = blackcombPartyDTO.eddie3SlotSequence;
			if (eddie3SlotSequence.HasValue && blackcombPartyDTO.eddie3SlotSequence < expandedSequenceLimit)
			{
				eddie3SlotSequence = blackcombPartyDTO.eddie3SlotSequence;
				list.Add(eddie3SlotSequence.Value);
			}
			long? ally1SlotSequence = blackcombPartyDTO.ally1SlotSequence;
			if (ally1SlotSequence.HasValue && blackcombPartyDTO.ally1SlotSequence < expandedSequenceLimit)
			{
				ally1SlotSequence = blackcombPartyDTO.ally1SlotSequence;
				list.Add(ally1SlotSequence.Value);
			}
			long? ally2SlotSequence = blackcombPartyDTO.ally2SlotSequence;
			if (ally2SlotSequence.HasValue && blackcombPartyDTO.ally2SlotSequence < expandedSequenceLimit)
			{
				ally2SlotSequence = blackcombPartyDTO.ally2SlotSequence;
				list.Add(ally2SlotSequence.Value);
			}
			long? ally3SlotSequence = blackcombPartyDTO.ally3SlotSequence;
			if (ally3SlotSequence.HasValue && blackcombPartyDTO.ally3SlotSequence < expandedSequenceLimit)
			{
				ally3SlotSequence = blackcombPartyDTO.ally3SlotSequence;
				list.Add(ally3SlotSequence.Value);
			}
			Dictionary<int, SimTunableObject> charDefs = GameLoader.DataManager.GetAllTunableObjectsOfType(SimDataTypes.Characters, 1);
			// Reset on each push so flags from an earlier showing do not carry into this one.
			rankUpShown = false;
			rankUpCalled = false;
			socialCharacterShown = false;
			hasTroopersRented = client.MatchClient.trooperRentals != null && client.MatchClient.trooperRentals.Count > 0;
			finishedXpChildren = 0;
			xpChildren.Clear();
			// There are six slots at most, so more than five entries means a full six-card party
			// and the narrower gap.
			characterGrid.cellWidth = ((list.Count <= 5) ? horizontalGapTeam5 : horizontalGapTeam6);
			// Builds one UI per sequence in the list. The callback records the card's XP animator,
			// subscribes to its finish event, and binds CharacterInstContext to the slot's item
			// instance and to the definition found by its itemDef_id.
			characterArray.Generate(list, delegate(long charId, GameObject ui)
			{
				AnimateProgressFromCharacterXp componentInChildren = ui.GetComponentInChildren<AnimateProgressFromCharacterXp>();
				xpChildren.Add(componentInChildren);
				EventDelegate.Add(componentInChildren.onFinish, OnFinishedXPChildren);
				ItemInstanceDTO itemInstanceFromSlotSequence = client.ItemTxClient.GetItemInstanceFromSlotSequence(1L, charId);
				// The as-cast yields null if the definition is not a SimCharacterDefinition; a
				// missing key makes the dictionary indexer throw.
				SimCharacterDefinition data = charDefs[(int)itemInstanceFromSlotSequence.itemDef_id] as SimCharacterDefinition;
				CharacterInstContext component = ui.GetComponent<CharacterInstContext>();
				component.InstanceDTO = itemInstanceFromSlotSequence;
				component.Data = data;
			});
		}
		// Loop audio plays only while some XP bar is unfinished; with no cards, the loop never
		// starts.
		if (finishedXpChildren < xpChildren.Count)
		{
			Singleton<AudioManager>.Instance.PlaySound(powerupBarsLoop.gameObject);
			StartCoroutine(Coroutines.WaitForCondition(() => finishedXpChildren >= xpChildren.Count, EndPowerUpBarsAudioLoop));
		}
		// Social characters wait for every XP bar, with socialPointsDelay passed to the helper.
		StartCoroutine(Coroutines.WaitForCondition(() => finishedXpChildren >= xpChildren.Count, ShowSocialCharacters, socialPointsDelay));
		// Rank-up waits for the social characters only when troopers were rented; otherwise its
		// condition is already true.
		StartCoroutine(Coroutines.WaitForCondition(() => (hasTroopersRented && socialCharacterShown) || !hasTroopersRented, RankUpDelegate, rankUpDelay));
	}

	private void EndPowerUpBarsAudioLoop()
	{
		Singleton<AudioManager>.Instance.StopModifiableAudioLoop(withFade: true, powerupBarsLoop);
	}

	/// <summary>
	/// Unsubscribes the XP animators so later finish events no longer count toward this screen.
	/// </summary>
	public override void OnPop()
	{
		base.OnPop();
		ReleaseXPDelegates();
	}

	/// <summary>
	/// True when any of the six reward kinds has a positive AlternativeQuantity, or otherwise when
	/// Items holds at least one entry; a null Items counts as none. Example: all alternatives at 0
	/// and Items with 2 entries gives true.
	/// </summary>
	private bool HaveExtraLoot(LootTableEvaluatorOutput output)
	{
		if (output.XP.AlternativeQuantity <= 0 && output.Gold.AlternativeQuantity <= 0 && output.Social.AlternativeQuantity <= 0 && output.Stamina.AlternativeQuantity <= 0 && output.Premium.AlternativeQuantity <= 0 && output.PlayerXP.AlternativeQuantity <= 0)
		{
			if (output.Items != null)
			{
				return output.Items.Count > 0;
			}
			return false;
		}
		return true;
	}

	/// <summary>
	/// Advances one step per call. An active XP animation is stopped and nothing else happens on
	/// that call; otherwise a pending rank-up blocks; otherwise, once social characters are shown,
	/// loot or the exit path follows. Does nothing while the object is inactive.
	/// </summary>
	public void Progress()
	{
		if (!base.gameObject.activeSelf)
		{
			return;
		}
		bool anyAnimating = false;
		{
			foreach (AnimateProgressFromCharacterXp xpChild in xpChildren)
			{
				if (xpChild.isAnimating)
				{
					anyAnimating = true;
					break;
				}
			}
		}
		if (anyAnimating)
		{
			{
				foreach (AnimateProgressFromCharacterXp xpChild in xpChildren)
				{
					xpChild.StopAnimating();
				}
				return;
			}
		}
		// APVP skips the social-character gate.
		if (Singleton<APVPMatchManager>.Instance.IsAPVPEnabled)
		{
			socialCharacterShown = true;
		}
		// CheckRankUp runs first, so a due level-up overlay must have appeared before loot is
		// shown.
		if (!CheckRankUp() && socialCharacterShown)
		{
			if (HaveExtraLoot(BlackcombOnlineManager.Instance.Client.MatchClient.LootTableOutput))
			{
				// Keeps a repeated Progress call from stacking another box screen.
				if (!isBoxReceivedShown)
				{
					isBoxReceivedShown = true;
					// The box screen proceeds to the loot popup, whose OK leads to
					// ProceedAfterLoot, which pops the box screen if it is on top.
					ScreenManager.Instance.PushScreen<BoxReceivedScreen>().proceedAction = delegate
					{
						LootResultScreenPopup lootResultScreenPopup = ScreenManager.Instance.PushScreen<LootResultScreenPopup>();
						lootResultScreenPopup.InitializeScreen(new List<LootTableEvaluatorOutput> { BlackcombOnlineManager.Instance.Client.MatchClient.LootTableOutput }, false, StopAllConnections.REASON_ID, true);
						lootResultScreenPopup.SetOkAction(ProceedAfterLoot);
					};
				}
			}
			else
			{
				ProceedAfterLoot();
			}
		}
	}

	private void ProceedAfterLoot()
	{
		// Pops only when the box screen is on top; the direct path from Progress arrives without
		// one.
		if (ScreenManager.Instance.GetTopScreen() is BoxReceivedScreen)
		{
			ScreenManager.Instance.PopScreen<BoxReceivedScreen>();
		}
		// Revenge and normal APVP matches end through the manager; Replay and every other state
		// open GameActionsScreen.
		switch (Singleton<APVPMatchManager>.Instance.MatchState)
		{
		case APVPMatchManager.APVPMatchState.Revenge:
			Singleton<APVPMatchManager>.Instance.EndRevenge();
			break;
		case APVPMatchManager.APVPMatchState.NormalMatch:
			Singleton<APVPMatchManager>.Instance.EndMatchup();
			break;
		case APVPMatchManager.APVPMatchState.Replay:
			ScreenManager.Instance.PushScreen<GameActionsScreen>();
			break;
		default:
			ScreenManager.Instance.PushScreen<GameActionsScreen>();
			break;
		}
	}

	/// <summary>
	/// Runs from the rank-up wait in OnPush: may show the level-up overlay, then refreshes the
	/// player after the match either way.
	/// </summary>
	private void RankUpDelegate()
	{
		CheckRankUp();
		BlackcombOnlineManager.Instance.Client.MatchClient.UpdatePlayerAfterMatchEnd();
	}

	/// <summary>
	/// Returns true while a level-up is due but its overlay has not yet appeared, showing it and
	/// sending OnPlayerLevelUp only on the first such call. A missing player counts as level 0; at
	/// or above GlobalVars.MaxLevel no overlay is shown and false is returned.
	/// </summary>
	private bool CheckRankUp()
	{
		BlackcombPlayerDTO player = BlackcombOnlineManager.Instance.Client.PlayerClient.Player;
		long playerLevel = ((player != null) ? player.level : 0);
		bool levelledUp = PlayerLevelledUp();
		if (levelledUp && !rankUpShown && playerLevel < GlobalVars.MaxLevel)
		{
			if (!rankUpCalled)
			{
				ShowRankUpOverlay();
				rankUpCalled = true;
				Singleton<EventBus>.Instance.Send<Lornetro.Events.OnPlayerLevelUp>(new Lornetro.Events.OnPlayerLevelUp());
			}
			return true;
		}
		return false;
	}

	/// <summary>
	/// Compares experience before this match with the growth-curve entry at index level minus 1.
	/// Example: experience 1200 with 300 player XP earned gives 900, and an entry of 1000 returns
	/// true. Without an account or loot output, it returns true.
	/// </summary>
	private bool PlayerLevelledUp()
	{
		if (GameAccountManager.Exists && BlackcombOnlineManager.Instance.Client.MatchClient.LootTableOutput != null)
		{
			BlackcombClient client = BlackcombOnlineManager.Instance.Client;
			int xpEarned = (int)client.MatchClient.LootTableOutput.PlayerXP.Quantity;
			BlackcombPlayerDTO player = BlackcombOnlineManager.Instance.Client.PlayerClient.Player;
			int experience = player.experience;
			int versionForData = BlackcombOnlineManager.Instance.DataVersionProvider.GetVersionForData(StopAllConnections.REASON_ID);
			// The curve is the first PlayerRankData object for the data version of
			// StopAllConnections.REASON_ID.
			SimGrowthCurveDefinition obj = client.InventoryClient.SimDataManager.GetAllTunableObjectsOfType(SimDataTypes.PlayerRankData, versionForData)[0] as SimGrowthCurveDefinition;
			int experienceBefore = experience - xpEarned;
			return experienceBefore < obj.Data[player.level - 1];
		}
		return true;
	}

	private void ShowRankUpOverlay()
	{
		// Runs as a coroutine on the current top screen, delayed by 0.5f; rankUpShown is set only
		// inside it.
		ScreenManager.Instance.GetTopScreen().StartCoroutine(Coroutines.Delay(0.5f, delegate
		{
			BlackcombPlayerDTO player = BlackcombOnlineManager.Instance.Client.PlayerClient.Player;
			// Without a player, level 2 is used, so the overlay shows 1 as the previous level.
			long playerLevel = ((player != null) ? player.level : 2);
			ScreenManager.Instance.ShowScreenOverlay<GameLevelUpScreen>().Setup(playerLevel, playerLevel - 1);
			rankUpShown = true;
		}));
	}

	public void OnFinishedXPChildren()
	{
		finishedXpChildren++;
	}

	/// <summary>
	/// Pairs with the EventDelegate.Add in the Generate callback of OnPush.
	/// </summary>
	private void ReleaseXPDelegates()
	{
		for (int i = 0; i < xpChildren.Count; i++)
		{
			EventDelegate.Remove(xpChildren[i].onFinish, OnFinishedXPChildren);
		}
		xpChildren.Clear();
	}

	/// <summary>
	/// Adds one card per rented trooper to characterGrid, built at the trooper's own level. The
	/// social-points container and reward4 audio appear only when at least one trooper exists.
	/// socialCharacterShown is set even with none, which unblocks Progress and the rank-up wait.
	/// </summary>
	private void ShowSocialCharacters()
	{
		Dictionary<long, UserInfo> dictionary = BlackcombOnlineManager.Instance.Client.MatchClient.trooperRentals ?? new Dictionary<long, UserInfo>(0);
		if (dictionary.Count > 0)
		{
			foreach (KeyValuePair<long, UserInfo> item in dictionary)
			{
				BlackcombRemoteCharacter blackcombRemoteCharacter = RemoteInventoryTools.ExtractRemoteCharacter(item.Value);
				int simDataDefId = Convert.ToInt32(blackcombRemoteCharacter.characterData.ItemDef_Id);
				int characterLevel = blackcombRemoteCharacter.characterData.Level;
				SimCharacterDefinition baseDefinition = GameLoader.DataManager.GetTunableObjectOfType(SimDataTypes.Characters, simDataDefId, 1) as SimCharacterDefinition;
				// Derives a definition at the trooper's level from the base version-1 definition.
				SimCharacterDefinition simCharacterDefinition = new SimCharacterDefinition(baseDefinition, characterLevel, null);
				CharacterViewModel characterViewModel = new CharacterViewModel(simCharacterDefinition);
				CharacterView componentInChildren = NGUITools.AddChild(characterGrid.gameObject, socialCharacterPrefab).GetComponentInChildren<CharacterView>();
				componentInChildren.Configure(characterViewModel);
				componentInChildren.transform.localPosition = CalculatePosition();
			}
			socialPointsEarnedContainer.SetActive(value: true);
			reward4Audio.TriggerAudio();
		}
		socialCharacterShown = true;
	}

	/// <summary>
	/// Uses integer division of the last child index by two. Example: with six children the index
	/// is 5, so x is 2 * cellWidth, and indices 4 and 5 share the same x.
	/// </summary>
	private Vector3 CalculatePosition()
	{
		// Includes the child just added by NGUITools.AddChild.
		int lastChildIndex = characterGrid.transform.childCount - 1;
		float x = characterGrid.cellWidth * (float)(lastChildIndex / 2);
		return new Vector3(x, 0f);
	}
}
