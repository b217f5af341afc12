using System;
using System.Collections.Generic;
using blackcomb.common;
using blackcomb.common.services.match;
using blackcomb.common.services.players;
using Lornetro;
using online.common.services;
using TalviNia;
using TalviNia.Tags;
using UnityEngine;

// Class: TeamPanel
//
// One side of the team selection screen: its team slots (Eddies first, then
// allies), filled by the side's model (the player's party, the enemies of a
// battle, an opponent's team) and, on the player's side, by picks from the
// character and trooper lists.
//
public class TeamPanel : MonoBehaviour
{
    // What fills a team panel and what its team costs.
    public abstract class IModel
    {
        public abstract int GetPartyCost(TeamPanel panel);
        public abstract void LoadCharactersData(TeamPanel panel, int battleLineIndex = -1, bool showBossMarker = true);
    }

    [RagTag("PlayerName_Label")]
    private UILabel playersNameLabel;
    [RagTag("Table")]
    private UITable table;

    // Called with the character the player puts in a slot.
    public Action<CharacterViewModel> onCharacterAdded;
    // Called with the character the player takes out of a slot.
    public Action<CharacterViewModel> onCharacterRemoved;

    private List<TeamSlot> teamSlots;

    public List<TeamSlot> TeamSlots
    {
        get
        {
            if (teamSlots == null)
            {
                teamSlots = new List<TeamSlot>(GetComponentsInChildren<TeamSlot>(true));
                foreach (TeamSlot slot in teamSlots)
                {
                    slot.SetPanel(this);
                }
            }
            return teamSlots;
        }
    }

    public UIWidget TableWidget
    {
        get { return table != null ? table.GetComponent<UIWidget>() : GetComponent<UIWidget>(); }
    }

    public Transform GetSlotTransform(int slotIndex)
    {
        return slotIndex >= 0 && slotIndex < TeamSlots.Count ? TeamSlots[slotIndex].transform : null;
    }

    public void SetPlayersName(string name)
    {
        if (playersNameLabel != null)
        {
            playersNameLabel.text = name;
        }
    }

    public void Reset()
    {
        foreach (TeamSlot slot in TeamSlots)
        {
            slot.Clear();
            slot.gameObject.SetActive(true);
        }
    }

    public void RemoveLastSlot()
    {
        if (TeamSlots.Count > 0)
        {
            TeamSlots[TeamSlots.Count - 1].Clear();
            TeamSlots[TeamSlots.Count - 1].gameObject.SetActive(false);
        }
    }

    // Leaves one Eddie slot: the others are hidden.
    public void OneEddieOnly()
    {
        bool first = true;
        foreach (TeamSlot slot in TeamSlots)
        {
            if (IsEddieSlot(slot))
            {
                if (!first)
                {
                    slot.Clear();
                    slot.gameObject.SetActive(false);
                }
                first = false;
            }
        }
    }

    public void HideFreePanels()
    {
        foreach (TeamSlot slot in TeamSlots)
        {
            if (!slot.IsDisplayingChar)
            {
                slot.gameObject.SetActive(false);
            }
        }
    }

    public void RepositionUnlockedSlots()
    {
        if (table != null)
        {
            table.repositionNow = true;
        }
    }

    private static bool IsEddieSlot(TeamSlot slot)
    {
        return slot.SlotType == SimAgentTypes.PlayerChallenger || slot.SlotType == SimAgentTypes.Eddie;
    }

    private static bool Fits(TeamSlot slot, CharacterViewModel model)
    {
        bool eddie = model.AgentType == SimAgentTypes.PlayerChallenger || model.AgentType == SimAgentTypes.Eddie;
        return eddie == IsEddieSlot(slot);
    }

    // Puts a character the game chose (an enemy, an opponent's) in the given
    // slot, or the first free one; false when there is none.
    public bool AddAICharacterToSlot(CharacterViewModel model, int slotIndex = -1)
    {
        TeamSlot slot = slotIndex >= 0 && slotIndex < TeamSlots.Count ? TeamSlots[slotIndex] : TeamSlots.Find(s => !s.IsDisplayingChar && s.gameObject.activeSelf);
        if (slot == null || slot.IsDisplayingChar || !slot.gameObject.activeSelf)
        {
            return false;
        }
        slot.SetCharacter(model, global::PlayerType.RemotePlayer);
        return true;
    }

    public void AddPlayerCharacterToSlot(PlayerCharacterViewModel model, int slotIndex)
    {
        if (slotIndex < 0 || slotIndex >= TeamSlots.Count)
        {
            return;
        }
        TeamSlots[slotIndex].SetCharacter(model, global::PlayerType.LocalPlayer);
        if (onCharacterAdded != null)
        {
            onCharacterAdded(model);
        }
    }

    // Puts the player's pick in the first free slot of its kind; false when there is none.
    public bool AddPlayerCharacter(PlayerCharacterViewModel model)
    {
        int index = TeamSlots.FindIndex(s => !s.IsDisplayingChar && s.gameObject.activeSelf && Fits(s, model));
        if (index < 0)
        {
            return false;
        }
        AddPlayerCharacterToSlot(model, index);
        return true;
    }

    // Puts a friend's trooper in the first free ally slot; false when there is none.
    public bool AddTrooper(PlayerCharacterViewModel model, UserInfo userInfo)
    {
        TeamSlot slot = TeamSlots.Find(s => !s.IsDisplayingChar && s.gameObject.activeSelf && !IsEddieSlot(s));
        if (slot == null)
        {
            return false;
        }
        slot.SetCharacter(model, global::PlayerType.RemotePlayer, userInfo);
        if (onCharacterAdded != null)
        {
            onCharacterAdded(model);
        }
        return true;
    }

    public void RemoveCharacter(CharacterViewModel model)
    {
        TeamSlot slot = TeamSlots.Find(s => s.characterModel == model);
        if (slot != null)
        {
            RemoveCharacter(slot);
        }
    }

    public void RemoveCharacter(TeamSlot slot)
    {
        CharacterViewModel model = slot.characterModel;
        slot.Clear();
        if (model != null && onCharacterRemoved != null)
        {
            onCharacterRemoved(model);
        }
    }

    public List<IItemDataProvider> GetSelectedCharacterData()
    {
        List<IItemDataProvider> data = new List<IItemDataProvider>();
        foreach (TeamSlot slot in TeamSlots)
        {
            if (slot.PlayerCharacterModel != null)
            {
                data.Add(slot.PlayerCharacterModel.ItemDataProvider);
            }
        }
        return data;
    }

    public long[] GetCharacterInstanceIds()
    {
        long[] ids = new long[TeamSlots.Count];
        for (int i = 0; i < TeamSlots.Count; i++)
        {
            PlayerCharacterViewModel model = TeamSlots[i].PlayerCharacterModel;
            ids[i] = model != null && TeamSlots[i].SlotPlayerType == global::PlayerType.LocalPlayer ? model.ItemInstanceId : 0L;
        }
        return ids;
    }

    // The slot sequences of the player's characters, slot by slot (null where
    // there is none), and the troopers rented from friends.
    public void GetTeamIds(out long?[] charIds, out RentalTrooperDTO[] troopers)
    {
        charIds = new long?[Math.Max(6, TeamSlots.Count)];
        List<RentalTrooperDTO> rented = new List<RentalTrooperDTO>();
        for (int i = 0; i < TeamSlots.Count; i++)
        {
            TeamSlot slot = TeamSlots[i];
            PlayerCharacterViewModel model = slot.PlayerCharacterModel;
            if (model == null)
            {
                continue;
            }
            if (slot.TrooperUserInfo != null)
            {
                rented.Add(new RentalTrooperDTO
                {
                    trooperUserId = Convert.ToInt64(slot.TrooperUserInfo.id),
                    trooperInstanceId = model.ItemInstanceId
                });
            }
            else if (slot.SlotPlayerType == global::PlayerType.LocalPlayer)
            {
                charIds[i] = model.ItemDataProvider.ItemSlot_Sequence;
            }
        }
        troopers = rented.ToArray();
    }

    // Fills the player's slots with the team saved in the given team deck tab.
    public void ReplaceTeamDeck(SimQuestDefinition questDef, int tabIndex)
    {
        foreach (TeamSlot slot in TeamSlots)
        {
            if (slot.IsDisplayingChar && slot.SlotPlayerType == global::PlayerType.LocalPlayer)
            {
                RemoveCharacter(slot);
            }
        }

        string gameplayMode = TeamDecksManager.Instance.GetGameplayModeFrom(questDef);
        BlackcombPartyDTO party = TeamDecksManager.Instance.GetTeamDeckParty(gameplayMode, tabIndex);
        foreach (IItemDataProvider character in InventoryTools.GetAssignedCharacters(party, false))
        {
            if (character == null)
            {
                continue;
            }
            int slotIndex = InventoryTools.GetTeamSlotNumber(party, character);
            if (slotIndex >= 0)
            {
                AddPlayerCharacterToSlot(new PlayerCharacterViewModel(character), slotIndex);
            }
        }
    }
}
