/*
 * Shows one team slot. SetCharacter toggles between the character view and the empty state, and a
 * click hands the slot's player character to the owning PvpTeamView, which empties the slot and
 * raises its removal event.
 */
using Lornetro;
using UnityEngine;

// Class: PvpTeamSlot
//
// A place in a PvP team view for one character of a given agent type; a click
// on it takes the player's character out.
//
public class PvpTeamSlot : MonoBehaviour
{
    [SerializeField]
    private SimAgentTypes slotType = SimAgentTypes.Ally;
    [SerializeField]
    private CharacterView characterView;
    [SerializeField]
    private GameObject emptyState;

    /// <summary>
    /// Set by PvpTeamView when it first collects its slots; until then, clicks do nothing.
    /// </summary>
    private PvpTeamView teamView;

    public CharacterViewModel characterModel;

    public SimAgentTypes SlotType
    {
        get { return slotType; }
    }

    public bool IsDisplayingChar
    {
        get { return characterModel != null; }
    }

    public PlayerCharacterViewModel PlayerCharacterModel
    {
        get { return characterModel as PlayerCharacterViewModel; }
    }

    public void SetView(PvpTeamView teamView)
    {
        this.teamView = teamView;
    }

    public void SetCharacter(CharacterViewModel model)
    {
        characterModel = model;
        if (emptyState != null)
        {
            emptyState.SetActive(model == null);
        }
        if (characterView != null)
        {
            characterView.gameObject.SetActive(model != null);
            if (model != null)
            {
                characterView.Configure(model);
            }
        }
    }

    public void OnClick()
    {
        // Opponent characters are not PlayerCharacterViewModel, so clicking their slots removes
        // nothing.
        if (PlayerCharacterModel != null && teamView != null)
        {
            teamView.RemoveCharacter(PlayerCharacterModel);
        }
    }
}
