/*
 * Holds the data for one PvP rival row and fills that row's badge label and state from it.
 * Configure binds the user definition, prints the badge count and picks one of three visual states
 * from the rival's status.
 */
using TalviNia.Tags;
using UnityEngine;

public class PvpRivalViewModel
{
    public enum Status
    {
        Battle,
        Away,
        Locked
    }

    public UserDefinition userDef;
    public int badges = 5;
    public Status status;
    /// <summary>
    /// Starts with an initialized, empty user definition, so Configure can bind it even if nothing
    /// else was set.
    /// </summary>
    public PvpRivalViewModel()
    {
        userDef = new UserDefinition();
        userDef.Initialize();
    }
}
public class PvpRivalListElement : ScrollableListElement
{
    [RagTag("Label - Timer")]
    private UILabel timerLabel;

    [RagTag("Label - Cup")]
    private UILabel cupLabel;

    [RagTag("Label - Badge")]
    private UILabel badgeLabel;

    [SerializeField]
    private StateCollection stateCollection;

    private UserDefContext context;

    private void Awake()
    {
        // Replaces any inspector-set value with the StateCollection on this object.
        stateCollection = GetComponent<StateCollection>();
        context = GetComponent<UserDefContext>();
    }

    public override void Configure()
    {
        PvpRivalViewModel vm = Data as PvpRivalViewModel;

        context.Data = vm.userDef;
        
        badgeLabel.text = string.Format("{0}", vm.badges);

        // Each status maps to its own state. There is no default branch, so a value outside the
        // three leaves the state unchanged.
        switch (vm.status)
        {
            case PvpRivalViewModel.Status.Battle:
                stateCollection.SetState("active_state", false);
                break;
            case PvpRivalViewModel.Status.Away:
                stateCollection.SetState("passive_state", false);
                break;
            case PvpRivalViewModel.Status.Locked:
                stateCollection.SetState("locked_state", false);
                break;
        }
    }
}
