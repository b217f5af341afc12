/*
 * Keeps a list of child PvpTeamSlot components whose order gives the slot indexes, and fills or
 * empties them from a team view model, from player picks or from a saved team deck. Slots fall
 * into two kinds, PlayerChallenger or Eddie versus every other agent type, and a character only
 * goes into a slot of its own kind. Adding and removing the player's characters raise
 * OnCharacterAdded and OnRemoval.
 */
using System;
using System.Collections.Generic;
using blackcomb.common.services.players;
using Lornetro;
using online.common.services;
using UnityEngine;

// Class: PvpTeamView
//
// A PvP team: the player's defense team being chosen (characters added from
// the list, taken out by a click on their slot, or loaded from a team deck),
// or an opponent's team shown from its view model.
//
public class PvpTeamView : MonoBehaviour
{
    public event Action<CharacterViewModel> OnCharacterAdded;
    public event Action<PlayerCharacterViewModel> OnRemoval;

    private List<PvpTeamSlot> teamSlots;

    public List<PvpTeamSlot> TeamSlots
    {
        get
        {
            // Collected once, inactive children included, and each slot is linked back so that its
            // clicks reach RemoveCharacter.
            if (teamSlots == null)
            {
                teamSlots = new List<PvpTeamSlot>(GetComponentsInChildren<PvpTeamSlot>(true));
                foreach (PvpTeamSlot slot in teamSlots)
                {
                    slot.SetView(this);
                }
            }
            return teamSlots;
        }
    }

    private static bool IsEddieSlot(PvpTeamSlot slot)
    {
        return slot.SlotType == SimAgentTypes.PlayerChallenger || slot.SlotType == SimAgentTypes.Eddie;
    }

    private static bool IsEddie(CharacterViewModel model)
    {
        return model.AgentType == SimAgentTypes.PlayerChallenger || model.AgentType == SimAgentTypes.Eddie;
    }

    public void Configure(PvpTeamViewModel model)
    {
        Reset();
        if (model == null)
        {
            return;
        }
        foreach (CharacterViewModel character in model.AssignedCharacters)
        {
            // Each character takes the first empty slot of its kind, inactive slots included; a
            // character with no such slot left is not shown.
            PvpTeamSlot slot = TeamSlots.Find(s => !s.IsDisplayingChar && IsEddieSlot(s) == IsEddie(character));
            if (slot != null)
            {
                slot.SetCharacter(character);
            }
        }
    }

    public void Reset()
    {
        foreach (PvpTeamSlot slot in TeamSlots)
        {
            slot.SetCharacter(null);
        }
    }

    public void AddPlayerCharacterToSlot(PlayerCharacterViewModel model, int slotIndex)
    {
        if (model == null || slotIndex < 0 || slotIndex >= TeamSlots.Count)
        {
            return;
        }
        // Replaces whatever the slot held without raising OnRemoval for it.
        TeamSlots[slotIndex].SetCharacter(model);
        if (OnCharacterAdded != null)
        {
            OnCharacterAdded(model);
        }
    }

    // Puts the player's pick in the first free slot of its kind; false when there is none.
    public bool AddPlayerCharacter(PlayerCharacterViewModel model, UserInfo userInfo = null)
    {
        // Unlike Configure, inactive slots are skipped.
        int index = TeamSlots.FindIndex(s => !s.IsDisplayingChar && s.gameObject.activeSelf && IsEddieSlot(s) == IsEddie(model));
        if (index < 0)
        {
            return false;
        }
        AddPlayerCharacterToSlot(model, index);
        return true;
    }

    public void RemoveCharacter(CharacterViewModel model)
    {
        PlayerCharacterViewModel player = model as PlayerCharacterViewModel;
        foreach (PvpTeamSlot slot in TeamSlots)
        {
            PlayerCharacterViewModel slotModel = slot.PlayerCharacterModel;
            // Matches by item instance id, so another view model of the same character is found.
            // Only the first matching slot is emptied, and OnRemoval gets the slot's model, not
            // the argument.
            if (slotModel != null && player != null && slotModel.ItemInstanceId == player.ItemInstanceId)
            {
                slot.SetCharacter(null);
                if (OnRemoval != null)
                {
                    OnRemoval(slotModel);
                }
                return;
            }
        }
    }

    // The slot sequences of the team's characters, slot by slot (null where empty).
    public long?[] GetTeamSlotSeq()
    {
        // There are at least six entries: with four slots, the last two stay null.
        long?[] sequences = new long?[Math.Max(6, TeamSlots.Count)];
        for (int i = 0; i < TeamSlots.Count; i++)
        {
            PlayerCharacterViewModel model = TeamSlots[i].PlayerCharacterModel;
            if (model != null)
            {
                sequences[i] = model.ItemDataProvider.ItemSlot_Sequence;
            }
        }
        return sequences;
    }

    public long[] GetCharacterInstanceIds()
    {
        long[] ids = new long[TeamSlots.Count];
        for (int i = 0; i < TeamSlots.Count; i++)
        {
            PlayerCharacterViewModel model = TeamSlots[i].PlayerCharacterModel;
            // Empty slots give 0.
            ids[i] = model != null ? model.ItemInstanceId : 0L;
        }
        return ids;
    }

    // Fills the team with the defense team saved in the given team deck tab.
    public void ReplaceTeamDeck(int tab)
    {
        foreach (PvpTeamSlot slot in TeamSlots)
        {
            if (slot.PlayerCharacterModel != null)
            {
                // Going through RemoveCharacter raises OnRemoval for each character taken out.
                RemoveCharacter(slot.PlayerCharacterModel);
            }
        }
        PlayerCharacterViewModel[] team = Singleton<TeamDecksManager>.Instance.GetViewModelsForTeam(PlayerDTO.GetLocalPlayerId(), tab, true);
        for (int i = 0; i < team.Length; i++)
        {
            if (team[i] != null)
            {
                // Deck position i goes to slot i. Null entries leave the slot empty, and positions
                // beyond the slots are dropped by the index check.
                AddPlayerCharacterToSlot(team[i], i);
            }
        }
    }
}
