/*
 * Fills one row of the PvP attack list from a PvpMatchupViewModel, which carries the opponent, the
 * ticket cost, the reward and whether a battle is possible. Configure reads the model from Data,
 * stores the opponent's UserDefinition in the UserDefContext, sets labels and a visual state, and
 * shows the opponent's eddie character. The later SetState call for the attack limit runs after
 * the active or nobattles choice. The battle button passes the stored UserDefinition to
 * APVPMatchManager.StartMatchup, so Configure must run before it.
 */
using online.common.services.matches;
using TalviNia;
using TalviNia.Tags;
using UnityEngine;

/// <summary>
/// View model class containing info about pvp attack list element.
/// </summary>
public partial class PvpMatchupViewModel
{
    public bool isCentered;
    public int battleCost;
    /// <summary>
    /// Stays -1 when the parameterless constructor is used, because only the two-argument
    /// constructor reads the reward from APVPMatchManager.
    /// </summary>
    public int reward = -1;
    public bool canBattle = true;
    public CharacterViewModel eddieCharacter;
    public UserDefinition userDef;

    /// <summary>
    /// Builds a placeholder row: a new initialized UserDefinition, battleCost 0, reward -1 and no
    /// eddie character.
    /// </summary>
    public PvpMatchupViewModel()
    {
        this.userDef = new UserDefinition();
        this.userDef.Initialize();
    }

    /// <summary>
    /// Cost and reward come from the global ticket cost and the current user's battle reward, so
    /// every opponent row built this way shows the same values.
    /// </summary>
    public PvpMatchupViewModel(UserDefinition userDef, CharacterViewModel eddie)
    {
        this.userDef = userDef;
        this.reward = Singleton<APVPMatchManager>.Instance.CurrentUserBattleReward;
        this.battleCost = global::Lornetro.APVPVars.ArenaTicketCost;
        this.eddieCharacter = eddie;
    }
}

/// <summary>
/// Scrollable list element class for pvp attack list.
/// Implements UI layout setup of pvp attack element
/// and contain methods to handle user interactions with attack element.
/// </summary>
public class PvpMatchupListElement : ScrollableListElement
{
    [RagTag("Label - Coins")]
    private UILabel coinsLabel;

    [RagTag("Label - Cost")]
    private UILabel costLabel;

    [RagTag("Label - Result")]
    private UILabel resultLabel;

    // element's item presentation.
    [RagTag("ItemView")]
    private ItemView itemView;

    private StateCollection stateCollection;
    private UserDefContext context;

    /// <summary>
    /// Both components are taken from this element's own GameObject, and Configure and
    /// OnBattleButton use them without null checks.
    /// </summary>
    private void Awake()
    {
        stateCollection = GetComponent<StateCollection>();
        context = GetComponent<UserDefContext>();
    }

    /// <summary>
    /// Method sets up pvp attack list element UI layout based on view model.
    /// </summary>
    public override void Configure()
    {
        PvpMatchupViewModel viewModel = Data as PvpMatchupViewModel;

        if (viewModel.isCentered)
        {
            this.ScrollableList.centeredChild = this.transform;
        }

        // The UserDefContext keeps the opponent so OnBattleButton can start the matchup without
        // reading Data again.
        context.Data = viewModel.userDef;
        coinsLabel.text = string.Format("+ {0}", viewModel.reward);
        costLabel.text = viewModel.battleCost.ToString();

        if (viewModel.canBattle)
            stateCollection.SetState("active");
        else
            stateCollection.SetState("nobattles");

        // When the number of attacks already made on this opponent reaches AttackListMaxAttacks,
        // the attacked state and the longdraw text are shown in place of the result header. For
        // example, with a limit of 3, a count of 3 takes this branch and a count of 2 falls
        // through to the result switch.
        int attackCount = BlackcombOnlineManager.Instance.Client.APVPClient.GetAttackCountForOpponent(viewModel.userDef.userId);
        if (attackCount >= global::Lornetro.APVPVars.AttackListMaxAttacks)
        {
            stateCollection.SetState("attacked");
            resultLabel.text = LocManager.Instance.GetLocString("str_pvppage_longdraw");
        }
        else
	        switch (viewModel.result)
	        {
	            // Only Won and Draw set the result text, so any other result leaves the label as
	            // it was.
	            case PvpMatchupViewModel.Result.Won:
	                resultLabel.text = LocManager.Instance.GetLocString("str_pvppage_opponent_win_header");
	                break;
	
	            case PvpMatchupViewModel.Result.Draw:
	                resultLabel.text = LocManager.Instance.GetLocString("str_pvppage_opponent_draw_header");
	                break;
	        }

        // The eddie portrait is configured only when the opponent's user info is present.
        if (viewModel.userDef.userInfo != null)
        {
            itemView.Configure(viewModel.eddieCharacter);
        }
    }

    [RagTagButton("Button - PlayerInfo")]
    public void OnPlayerInfoButton()
    {
    }

    [RagTagButton("Button - Battle")]
    public void OnBattleButton()
    {
        Singleton<APVPMatchManager>.Instance.StartMatchup(context.Data);
    }
}
