/*
 * Fills one row of the PvP defense history list from a PvpDefenseHistoryViewModel. Configure sets
 * the defense and revenge results, reward, time, replay state, the attacker's representative
 * character and the attacker party portraits. It stores the attacker's UserDefinition in the
 * UserDefContext, where the revenge button reads it back. The replay and revenge buttons pass the
 * view model's matchzReportID to APVPMatchManager.
 */
using System.Linq;
using blackcomb.common.services.players;
using online.common.services.matches;
using TalviNia;
using TalviNia.Tags;
using UnityEngine;

/// <summary>
/// Scrollable list element class for pvp history defense list.
/// Implements UI layout setup of pvp attack history element
/// and contain methods to handle user interactions with the element.
/// </summary>
public class PvpDefenseListElement : ScrollableListElement
{
    [RagTag("Label - Defense Result")]
    UILabel defenseResultLabel;

    [RagTag("Label - Revenge Result")]
    UILabel revengeResultLabel;

    [RagTag("Label - Coins")]
    UILabel coinsLabel;

    [RagTag("Label - Time")]
    UITimer timeLabel;

    [RagTag("Container - Defense Result")]
    StateCollection defenseStateCollection;

    [RagTag("Container - Replay")]
    StateCollection replayStateCollection;

    [RagTag("ItemView")]
    ItemView itemView;

    // eddie view from attack party
    [RagTag("EddieView")]
    ItemView eddieView;

    // ally views from attack party
    [RagTag("AllyView")]
    ItemView[] allyViews;

    /// <summary>
    /// Taken from the element's root GameObject in Awake, unlike the defense and replay
    /// collections, which are tagged child containers.
    /// </summary>
    StateCollection revengeStateCollection;
    UserDefContext context;

    /// <summary>
    /// If no UITimer was bound to timeLabel, the first UITimer found among the children is used
    /// instead.
    /// </summary>
    void Awake()
    {
        revengeStateCollection = GetComponent<StateCollection>();
        context = GetComponent<UserDefContext>();

        if (timeLabel == null)
        {
            timeLabel = GetComponentInChildren<UITimer>();
        }
    }

    public override void Configure()
    {
        PvpDefenseHistoryViewModel viewModel = Data as PvpDefenseHistoryViewModel;
        context.Data = viewModel.userDef;

        // Any outcome other than Win or Lose shows the draw header and state.
        switch (viewModel.defenseMatchOutcome)
        {
            case MatchOutcome.Win:
                defenseResultLabel.text = LocManager.Instance.GetLocString("str_pvppage_defense_win_header");
                defenseStateCollection.SetState("win");
                break;

            case MatchOutcome.Lose:
                defenseResultLabel.text = LocManager.Instance.GetLocString("str_pvppage_defense_attack_loss_header");
                defenseStateCollection.SetState("lose");
                break;

            default:
                defenseResultLabel.text = LocManager.Instance.GetLocString("str_pvppage_defense_draw_header");
                defenseStateCollection.SetState("draw");
                break;
        }

        coinsLabel.text = string.Format("+{0}", viewModel.reward);
        // The timer counts relative to the absolute time that the view model derived from seconds
        // since the attack.
        timeLabel.TargetTime = viewModel.defenseTime;

        // A Win, Draw or Lose outcome means a revenge was played. Any other value shows expired or
        // default, depending on revengeAvailability.
        switch (viewModel.revengeMatchOutcome)
        {
            case MatchOutcome.Win:
                revengeResultLabel.text = LocManager.Instance.GetLocString("str_pvppage_revenge_win_header");
                revengeStateCollection.SetState("win");
                break;
            case MatchOutcome.Draw:
                revengeResultLabel.text = LocManager.Instance.GetLocString("str_pvppage_revenge_draw_header");
                revengeStateCollection.SetState("draw");
                break;
            case MatchOutcome.Lose:
                revengeResultLabel.text = LocManager.Instance.GetLocString("str_pvppage_revenge_loss_header");
                revengeStateCollection.SetState("loss");
                break;

            default:
                if (!viewModel.revengeAvailability)
                {
                    revengeResultLabel.text = LocManager.Instance.GetLocString("str_pvppage_revenge_expired");
                    revengeStateCollection.SetState("expired");
                }
                else
                {
                    revengeStateCollection.SetState("default");
                }
                break;
        }

        if (replayStateCollection != null && replayStateCollection.gameObject != null)
        {
            replayStateCollection.gameObject.SetActive(false);
        }

        // The replay state is visible only when replays are allowed and the replay is not
        // outdated. Either condition failing gives default.
        if (!viewModel.replaysAllowed || viewModel.isReplayOutdated)
        {
            replayStateCollection.SetState("default");
        }
        else
        {
            replayStateCollection.SetState("visible");
        }

        if (viewModel.userDef.userInfo != null)
        {
		// The representative character comes from the attacker's user info. When no provider is
		// returned, itemView is left unconfigured.
		blackcomb.common.IItemDataProvider characterDataProvider = RemoteInventoryTools.GetRepCharItemDataProvider(viewModel.userDef.userInfo);
            if (characterDataProvider != null)
            {
                PlayerCharacterViewModel character = new PlayerCharacterViewModel(characterDataProvider);
                itemView.Configure(character);
            }
        }

        SetupAttackPartyPortraits(viewModel);
    }

    /// <summary>
    /// With no party, the eddie view and every ally view are hidden. Otherwise the first assigned
    /// eddie is shown, and each ally view up to the number of assigned allies is configured. For
    /// example, with three ally views and two allies, the third view's parent UIWidget is
    /// deactivated, which hides its whole slot rather than only the view.
    /// </summary>
    private void SetupAttackPartyPortraits(PvpDefenseHistoryViewModel viewModel)
    {
        if (viewModel.AttackerParty == null)
        {
            eddieView.gameObject.SetActive(false);
            for (int i = 0; i < allyViews.Length; i++)
            {
                allyViews[i].gameObject.SetActive(false);
            }

            return;
        }

        EddieBattleCharacter eddie = viewModel.AttackerParty.assignedEddies.FirstOrDefault();
        CharacterViewModel eddieViewModel = new CharacterViewModel(eddie.characterDefId);
        eddieView.Configure(eddieViewModel);

        for (int i = 0; i < allyViews.Length; i++)
        {
            if (i >= viewModel.AttackerParty.assignedAllies.Length)
            {
                UIWidget uiSlot = allyViews[i].GetComponentInParent<UIWidget>();
                uiSlot.gameObject.SetActive(false);
                continue;
            }

            BattleCharacter ally = viewModel.AttackerParty.assignedAllies[i];
            CharacterViewModel characterViewModel = new CharacterViewModel(ally.characterDefId);
            allyViews[i].Configure(characterViewModel);
        }
    }

    // Tag: Button - PlayerInfo
    [RagTagButton("Button - PlayerInfo")]
    public void OnPlayerInfoButton()
    {
    }

    [RagTagButton("Button - Replay")]
    public void OnReplayButton()
    {
        // The replay is looked up by the report id stored in the view model.
        PvpDefenseHistoryViewModel viewModel = Data as PvpDefenseHistoryViewModel;
        Singleton<APVPMatchManager>.Instance.StartReplay(viewModel.matchzReportID);
    }

    // Tag: Button - Battle
    [RagTagButton("Button - Battle")]
    public void OnBattleButton()
    {
        // The revenge target comes from the UserDefContext set in Configure, and the report id
        // identifies the defense being avenged.
        PvpDefenseHistoryViewModel viewModel = Data as PvpDefenseHistoryViewModel;
        Singleton<APVPMatchManager>.Instance.StartRevenge(context.Data, viewModel.matchzReportID);
    }
}
