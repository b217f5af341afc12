using Lornetro;
using online.common.services;
using UnityEngine;

// Class: TeamSlot
//
// A place in a team panel for one character of a given agent type (an Eddie
// or an ally): it shows the character put in it (the player's own, a friend's
// trooper or an enemy), and a click on it takes the player's character out.
//
public class TeamSlot : MonoBehaviour
{
    // Whose side the slot is on; an ally slot holds the local player's characters.
    public static class PlayerType
    {
        public const global::PlayerType ALLY = global::PlayerType.LocalPlayer;
    }

    [SerializeField]
    private SimAgentTypes slotType = SimAgentTypes.Ally;
    [SerializeField]
    private CharacterPanelElement characterPanel;
    [SerializeField]
    private CharacterView characterView;
    [SerializeField]
    private GameObject emptyState;

    private TeamPanel teamPanel;

    public CharacterViewModel characterModel;

    public SimAgentTypes SlotType
    {
        get { return slotType; }
    }

    public global::PlayerType SlotPlayerType { get; private set; }

    public bool IsDisplayingChar
    {
        get { return characterModel != null; }
    }

    public PlayerCharacterViewModel PlayerCharacterModel
    {
        get { return characterModel as PlayerCharacterViewModel; }
    }

    // The friend whose trooper fills the slot, if any.
    public UserInfo TrooperUserInfo { get; private set; }

    public void SetPanel(TeamPanel teamPanel)
    {
        this.teamPanel = teamPanel;
    }

    public void SetCharacter(CharacterViewModel model, global::PlayerType playerType, UserInfo trooperUserInfo = null)
    {
        characterModel = model;
        SlotPlayerType = playerType;
        TrooperUserInfo = trooperUserInfo;

        if (emptyState != null)
        {
            emptyState.SetActive(false);
        }
        PlayerCharacterViewModel playerModel = model as PlayerCharacterViewModel;
        if (characterPanel != null && playerModel != null)
        {
            characterPanel.gameObject.SetActive(true);
            characterPanel.Configure(playerModel, this);
        }
        if (characterView != null)
        {
            characterView.gameObject.SetActive(true);
            characterView.Configure(model);
        }
    }

    public void Clear()
    {
        characterModel = null;
        TrooperUserInfo = null;
        SlotPlayerType = global::PlayerType.LocalPlayer;
        if (emptyState != null)
        {
            emptyState.SetActive(true);
        }
        if (characterPanel != null)
        {
            characterPanel.gameObject.SetActive(false);
        }
        if (characterView != null)
        {
            characterView.gameObject.SetActive(false);
        }
    }

    public bool clickBlockedOverride { get; set; }

    public void OnClick()
    {
        if (clickBlockedOverride)
        {
            BlackcombServiceLocator.Get<BlackcombTutorialManager>().SendTutorialEvent(TutorialEvents.TAP, string.Empty);
            return;
        }
        if (IsDisplayingChar && teamPanel != null)
        {
            teamPanel.RemoveCharacter(this);
        }
    }
}
