/*
 * Keeps a local cache of team decks and default deck tabs, keyed by a gameplay-mode string. Each
 * deck holds six character instance ids in three eddie slots and three ally slots, and 0 marks an
 * empty slot. GetGameplayModeFrom turns a quest definition into a mode key, and most methods have
 * a quest overload that forwards to a string overload. The get-decks response fills the cache, and
 * local edits set updatedRequired only when they change something. SaveUpdatedTeamDecks sends a
 * mode's decks to the server only while that flag is set, and its success handler writes the reply
 * back and clears the flag.
 */
using System.Collections.Generic;
using UnityEngine;
using Lornetro;
using blackcomb.common.services.teamdecks;
using blackcomb.common.services.quest;
using online.common.services.itemtx;
using online.common.services.photon;
using blackcomb.common.services.hash;
using blackcomb.common.services.players;
using blackcomb.common;

public class TeamDecksManager : Singleton<TeamDecksManager>
{
    public Dictionary<string, int> DefaultTabsByGameplayMode { get; private set; }
    public Dictionary<string, BlackcombTeamDeckDto[]> TeamDecksByGameplayMode { get; private set; }

    /// <summary>
    /// Raised when a local edit changes a stored default tab or deck. Once raised, later edits
    /// leave it raised until a server response clears it.
    /// </summary>
    private bool updatedRequired;

    /// <summary>
    /// Quest types that carry a world (EventWorld, RegularDungeon) append the world id, so each
    /// world gets its own key. A null quest gets a fixed key, and Story, Regular and any other type
    /// share one key.
    /// </summary>
    public string GetGameplayModeFrom(SimQuestDefinition questDef)
    {
        if (questDef == null)
            return AuthenticatePhotonClientResponse.StopAllConnections("", 6567);

        switch (questDef.GetQuestType())
        {
            case BlackcombQuestType.EventWorld:
                return AuthenticatePhotonClientResponse.StopAllConnections("", 6590) + questDef.World.id;

            case BlackcombQuestType.SecretLocation:
                return AuthenticatePhotonClientResponse.StopAllConnections("", 8353);

            case BlackcombQuestType.RegularDungeon:
                return AuthenticatePhotonClientResponse.StopAllConnections("", 8301) + questDef.World.id;

            case BlackcombQuestType.Story:
            case BlackcombQuestType.Regular:
            default:
                return AuthenticatePhotonClientResponse.StopAllConnections("", 7952);

        }
    }

    /// <summary>
    /// Fills GetTeamDeckCount tabs, converting the party's slot sequences to instance ids, and
    /// replaces whatever the mode had stored. It resets the mode's default tab to 0 but leaves
    /// updatedRequired alone, so SaveUpdatedTeamDecks sends nothing until a later edit raises the
    /// flag.
    /// </summary>
    public void CreatDefaultTeamDeck(string gameplayMode, BlackcombPartyDTO defaultParty)
    {
        BlackcombTeamDeckDto[] teamDecks = new BlackcombTeamDeckDto[GlobalVars.GetTeamDeckCount()];
        BlackcombTeamDeckDto party = GetTeamDeckFromParty(defaultParty);

        //First deck is default party.
        for (int i = 0; i < GlobalVars.GetTeamDeckCount(); i++)
        {
            teamDecks[i] = (i == 0) ? party : BlackcombTeamDeckHelper.GetEmptyTeamDeck();
        }

        DefaultTabsByGameplayMode[gameplayMode] = 0;
        TeamDecksByGameplayMode[gameplayMode] = teamDecks;
    }

    public void SaveUpdatedTeamDecks(SimQuestDefinition questDef)
    {
        if (!updatedRequired)
            return;

        var gameplayMode = GetGameplayModeFrom(questDef);

        // The default tab is read with the indexer, so the mode must already have an entry. For a
        // mode with no stored decks, GetTeamDecks sends three new empty decks.
        BlackcombOnlineManager.Instance.Client.TeamDeckClient.UpdateTeamDecks(gameplayMode, DefaultTabsByGameplayMode[gameplayMode], GetTeamDecks(questDef))
            .WithSuccessHandler(UpdateTeamDecks)
            .WithFailureHandler((reqInfo, reason, desc) => {
                // Failure only logs and leaves updatedRequired raised, so a later call to this
                // method sends the decks again.
                GARLETORDebug.LogError(string.Format(AuthenticatePhotonClientResponse.StopAllConnections("𑱕𑱛𑱖𑰸𑰟𑰲⠍⠮⠹⢜⢭⢺⣘⣥⣞⡐⡳⡄⠒⠥⠆⣁⣴⣇⣙⣌⤀⤝⥄", 34087), gameplayMode));
                return false;
            })
            .Execute();
    }

    /// <summary>
    /// Success handler for the save: stores the server's default tab and decks for the returned
    /// mode and clears updatedRequired.
    /// </summary>
    public void UpdateTeamDecks(BlackcombUpdateTeamDecksReponse resp)
    {
        DefaultTabsByGameplayMode[resp.gameplayMode] = resp.defaultDeckId;
        TeamDecksByGameplayMode[resp.gameplayMode] = resp.updatedTeamDecks;

        updatedRequired = false;
    }

    /// <summary>
    /// These are the only assignments of the two dictionaries, so this must run before any other
    /// member reads them. A null map in the response becomes an empty one.
    /// </summary>
    public void UpdateTeamDecks(BlackcombGetTeamDecksResponse resp)
    {
        DefaultTabsByGameplayMode = resp.defaultTabsByGameplayMode ?? new Dictionary<string, int>();
        TeamDecksByGameplayMode = resp.teamDecksByGameplayMode ?? new Dictionary<string, BlackcombTeamDeckDto[]>();

        updatedRequired = false;
    }

    public BlackcombTeamDeckDto[] GetTeamDecks(SimQuestDefinition questDef)
    {
        var gameplayMode = GetGameplayModeFrom(questDef);
        return GetTeamDecks(gameplayMode);
    }

    public BlackcombTeamDeckDto[] GetTeamDecks(string gameplayMode)
    {
        BlackcombTeamDeckDto[] teams = null;

        // An unknown mode yields three new empty decks that are not added to the cache.
        if (!TeamDecksByGameplayMode.TryGetValue(gameplayMode, out teams))
        {
            return new BlackcombTeamDeckDto[]
                {
                    BlackcombTeamDeckHelper.GetEmptyTeamDeck(),
                    BlackcombTeamDeckHelper.GetEmptyTeamDeck(),
                    BlackcombTeamDeckHelper.GetEmptyTeamDeck()
                };
        }

        return teams;
    }

    public BlackcombTeamDeckDto GetTeamDeck(SimQuestDefinition questDef, int tab = 0)
    {
        var gameplayMode = GetGameplayModeFrom(questDef);
        return GetTeamDeck(gameplayMode, tab);
    }

    /// <summary>
    /// An unknown mode yields a new empty deck. Otherwise TryGetValue overwrites the tab argument
    /// with the mode's stored default (0 if none), so teamDecks is indexed by that default. The
    /// cache update after it then writes back the value it just read.
    /// </summary>
    public BlackcombTeamDeckDto GetTeamDeck(string gameplayMode, int tab = 0)
    {
        BlackcombTeamDeckDto[] teamDecks = null;

        if (!TeamDecksByGameplayMode.TryGetValue(gameplayMode, out teamDecks))
        {
            return BlackcombTeamDeckHelper.GetEmptyTeamDeck();
        }

        DefaultTabsByGameplayMode.TryGetValue(gameplayMode, out tab);
        UpdateLocalCachedDefaultTeamDeckTab(gameplayMode, tab);

        return teamDecks[tab];
    }

    public BlackcombPartyDTO GetTeamDeckParty(string gameplayMode, int tab = 0)
    {
        var teamDeck = GetTeamDeck(gameplayMode, tab);
        var party = GetPartyFromTeamDeck(teamDeck);

        // If none of the six slots resolves to a slot sequence, because all are empty or their
        // items are gone from the inventory, the player's current party is used instead.
        if (!(party.eddie1SlotSequence.HasValue ||
            party.eddie2SlotSequence.HasValue ||
            party.eddie3SlotSequence.HasValue ||
            party.ally1SlotSequence.HasValue ||
            party.ally2SlotSequence.HasValue ||
            party.ally3SlotSequence.HasValue))
        {
            party = BlackcombOnlineManager.Instance.Client.PlayerClient.Player.partyDTO;
        }

        return party;
    }

    /// <summary>
    /// Each instance id becomes a slot sequence, or null when the id is 0 or its item is not found.
    /// </summary>
    private BlackcombPartyDTO GetPartyFromTeamDeck(BlackcombTeamDeckDto teamDeck)
    {
        return new BlackcombPartyDTO
        {
            eddie1SlotSequence = GetSlotSequenceFromInstanceId(teamDeck.e1),
            eddie2SlotSequence = GetSlotSequenceFromInstanceId(teamDeck.e2),
            eddie3SlotSequence = GetSlotSequenceFromInstanceId(teamDeck.e3),
            ally1SlotSequence = GetSlotSequenceFromInstanceId(teamDeck.a1),
            ally2SlotSequence = GetSlotSequenceFromInstanceId(teamDeck.a2),
            ally3SlotSequence = GetSlotSequenceFromInstanceId(teamDeck.a3)
        };
    }


    public void UpdateLocalCachedDefaultTeamDeckTab(SimQuestDefinition questDef, int tab)
    {
        var gameplayMode = GetGameplayModeFrom(questDef);
        UpdateLocalCachedDefaultTeamDeckTab(gameplayMode, tab);
    }

    public void UpdateLocalCachedDefaultTeamDeckTab(string gameplayMode, int tab)
    {
        int curTab = tab;

        //Track if there is a new default under the current team deck.
        if (DefaultTabsByGameplayMode.TryGetValue(gameplayMode, out curTab))
        {
            updatedRequired = updatedRequired ? updatedRequired : curTab != tab;
        }

        // Written in every case, so the first call for a mode creates its entry.
        DefaultTabsByGameplayMode[gameplayMode] = tab;
    }

    public void UpdateLocalCachedTeamDeck(SimQuestDefinition questDef, int tab, long[] instanceIds)
    {
        var gameplayMode = GetGameplayModeFrom(questDef);
        UpdateLocalCachedTeamDeck(gameplayMode, tab, instanceIds);
    }

    public void UpdateLocalCachedTeamDeck(string gameplayMode, int tab, long[] instanceIds)
    {
        var teamDeck = new BlackcombTeamDeckDto(instanceIds);
        BlackcombTeamDeckDto[] teamDecks = null;

        // Only modes already in the cache are changed; for an unknown mode the new deck is
        // discarded.
        if (TeamDecksByGameplayMode.TryGetValue(gameplayMode, out teamDecks))
        {
            // A change is detected by comparing hashes of the two decks' ToString output, so decks
            // whose strings hash alike count as unchanged.
            updatedRequired = updatedRequired ? updatedRequired : teamDeck.ToString().Hash() != teamDecks[tab].ToString().Hash();
            teamDecks[tab] = teamDeck;
        }
    }

    public int GetDefaultTeamDeckTab(SimQuestDefinition questDef)
    {
        var gameplayMode = GetGameplayModeFrom(questDef);
        return GetDefaultTeamDeckTab(gameplayMode);
    }

    public int GetDefaultTeamDeckTab(string gameplayMode)
    {
        var tab = 0;
        // A mode with no stored default returns 0, because TryGetValue sets the out value to its
        // type's default.
        DefaultTabsByGameplayMode.TryGetValue(gameplayMode, out tab);
        return tab;
    }


    /// <summary>
    /// Rebuilds a mode's decks from parties of slot sequences. Each filled slot is looked up in the
    /// inventory for its character's instance id, each empty slot becomes 0, and tabs beyond the
    /// given parties get empty decks. The stored decks are replaced without touching
    /// updatedRequired or the default tabs.
    /// </summary>
    public void UpdateLocalCachedTeamDeck(SimQuestDefinition questDef, int defaultTab, BlackcombPartyDTO[] charactersPerTab)
    {
        BlackcombTeamDeckDto[] teamDecksPerTab = new BlackcombTeamDeckDto[GlobalVars.GetTeamDeckCount()];

        for (int i = 0; i < charactersPerTab.Length; i++)
        {
            teamDecksPerTab[i] = new BlackcombTeamDeckDto();

            ItemInstanceDTO itemInstance = null;
            if (charactersPerTab[i].eddie1SlotSequence.HasValue)
            {
                itemInstance = InventoryTools.GetCharacterAtSlotSequence(charactersPerTab[i].eddie1SlotSequence.Value);
                teamDecksPerTab[i].e1 = itemInstance.id;
            }
            else
            {
                teamDecksPerTab[i].e1 = 0;
            }

            if (charactersPerTab[i].eddie2SlotSequence.HasValue)
            {
                itemInstance = InventoryTools.GetCharacterAtSlotSequence(charactersPerTab[i].eddie2SlotSequence.Value);
                teamDecksPerTab[i].e2 = itemInstance.id;
            }
            else
            {
                teamDecksPerTab[i].e2 = 0;
            }

            if (charactersPerTab[i].eddie3SlotSequence.HasValue)
            {
                itemInstance = InventoryTools.GetCharacterAtSlotSequence(charactersPerTab[i].eddie3SlotSequence.Value);
                teamDecksPerTab[i].e3 = itemInstance.id;
            }
            else
            {
                teamDecksPerTab[i].e3 = 0;
            }


            if (charactersPerTab[i].ally1SlotSequence.HasValue)
            {
                itemInstance = InventoryTools.GetCharacterAtSlotSequence(charactersPerTab[i].ally1SlotSequence.Value);
                teamDecksPerTab[i].a1 = itemInstance.id;
            }
            else
            {
                teamDecksPerTab[i].a1 = 0;
            }

            if (charactersPerTab[i].ally2SlotSequence.HasValue)
            {
                itemInstance = InventoryTools.GetCharacterAtSlotSequence(charactersPerTab[i].ally2SlotSequence.Value);
                teamDecksPerTab[i].a2 = itemInstance.id;
            }
            else
            {
                teamDecksPerTab[i].a2 = 0;
            }

            if (charactersPerTab[i].ally3SlotSequence.HasValue)
            {
                itemInstance = InventoryTools.GetCharacterAtSlotSequence(charactersPerTab[i].ally3SlotSequence.Value);
                teamDecksPerTab[i].a3 = itemInstance.id;
            }
            else
            {
                teamDecksPerTab[i].a3 = 0;
            }
        }

        // Starts where the parties ran out, so when a party is given for every tab this loop runs
        // zero times.
        for (int i = charactersPerTab.Length; i < GlobalVars.GetTeamDeckCount(); i++)
        {
            teamDecksPerTab[i] = BlackcombTeamDeckHelper.GetEmptyTeamDeck();
        }

        var gameplayMode = GetGameplayModeFrom(questDef);
        TeamDecksByGameplayMode[gameplayMode] = teamDecksPerTab;
    }


    public PlayerCharacterViewModel[] GetViewModelsForTeam(SimQuestDefinition questDef, int tabIndex, bool isPvp = false)
    {
        var gameplayMode = GetGameplayModeFrom(questDef);
        return GetViewModelsForTeam(gameplayMode, tabIndex, isPvp);
    }

    /// <summary>
    /// Returns six entries in fixed order, eddie slots at 0 to 2 and ally slots at 3 to 5. An empty
    /// slot or an id with no inventory item leaves its entry null. The deck comes from GetTeamDeck,
    /// which indexes by the stored default tab.
    /// </summary>
    public PlayerCharacterViewModel[] GetViewModelsForTeam(string gameplayMode, int tabIndex, bool isPvp = false)
    {
        var teamDeck = GetTeamDeck(gameplayMode, tabIndex);
        PlayerCharacterViewModel[] characterViewModels = new PlayerCharacterViewModel[6];

        if (teamDeck.e1 != 0)
            characterViewModels[0] = CreateViewModelFromTeamDeck(teamDeck.e1);

        // In PvP the second and third eddie entries stay null, so only the first eddie is shown.
        if (teamDeck.e2 != 0 && !isPvp)
            characterViewModels[1] = CreateViewModelFromTeamDeck(teamDeck.e2);

        if (teamDeck.e3 != 0 && !isPvp)
            characterViewModels[2] = CreateViewModelFromTeamDeck(teamDeck.e3);

        if (teamDeck.a1 != 0)
            characterViewModels[3] = CreateViewModelFromTeamDeck(teamDeck.a1);

        if (teamDeck.a2 != 0)
            characterViewModels[4] = CreateViewModelFromTeamDeck(teamDeck.a2);

        if (teamDeck.a3 != 0)
            characterViewModels[5] = CreateViewModelFromTeamDeck(teamDeck.a3);

        return characterViewModels;
    }

    private PlayerCharacterViewModel CreateViewModelFromTeamDeck(long instanceId)
    {
        var itemInstance = InventoryTools.GetItemInstanceById(instanceId);

        if (itemInstance == null)
        {
            return null;
        }
        else
        {
            return new PlayerCharacterViewModel(new ItemInstanceWrapper(itemInstance));
        }
    }

    private long? GetSlotSequenceFromInstanceId(long id)
    {
        if (id == 0)
            return null; //0 means no id set.

        // An id whose item is not in the inventory also yields null rather than a slot sequence.
        var itemInstance = InventoryTools.GetItemInstanceById(id);

        if (itemInstance == null)
            return null;

        return InventoryTools.GetSlotSequenceFromInstance(id);
    }

    /// <summary>
    /// Inverse of GetSlotSequenceFromInstanceId. An absent slot sequence gives 0, the empty-slot
    /// marker; otherwise it gives the Id of the item provider the inventory returns for that slot
    /// sequence.
    /// </summary>
    private long GetInstanceIdFromSlotSeq(long? slotSeq)
    {
        if (!slotSeq.HasValue)
            return 0;

        return InventoryTools.GetItemDataProviderBySlotSequence(1L, slotSeq.Value).Id;
    }

    /// <summary>
    /// Used by CreatDefaultTeamDeck to turn the default party into the first tab's deck.
    /// </summary>
    private BlackcombTeamDeckDto GetTeamDeckFromParty(BlackcombPartyDTO party)
    {
        return new BlackcombTeamDeckDto
        {
            e1 = GetInstanceIdFromSlotSeq(party.eddie1SlotSequence),
            e2 = GetInstanceIdFromSlotSeq(party.eddie2SlotSequence),
            e3 = GetInstanceIdFromSlotSeq(party.eddie3SlotSequence),
            a1 = GetInstanceIdFromSlotSeq(party.ally1SlotSequence),
            a2 = GetInstanceIdFromSlotSeq(party.ally2SlotSequence),
            a3 = GetInstanceIdFromSlotSeq(party.ally3SlotSequence),
        };
    }
}
