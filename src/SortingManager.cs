/*
 * Keeps the sort settings of item lists and the affinity priority used to order items. For each
 * player type it lazily creates a SortingParamStates holding one button-state map per list kind:
 * characters, sacrifice characters, talismans, echoes, runes and fragments. Every state starts
 * DISABLED, and UpdateSortState and SaveSacrificeSortOptions copy the current states back from a
 * list widget. Separately, one SortingPriority per asset item type holds an ordered affinity list
 * whose first slot can be set, and GetAffinitySortIndex turns an affinity into its position in
 * that list. GetShardSortIndex ranks echo definitions by whether they power up abilities or evolve
 * characters.
 */
using Lornetro;
using TalviNia;
using System;
using System.Collections.Generic;

public partial class SortingManager : Singleton<SortingManager>
{
    public partial class SortingParamStates
    {
        public SortingParamStates()
        {
            // Each map is keyed by the sorting parameters of one list kind and holds that
            // parameter's button state.
            charSortStates = new Dictionary<SortingParameter<PlayerCharacterViewModel>, SortingDefinitions.SortingButtonState>();
            sacrCharSortStates = new Dictionary<SortingParameter<PlayerCharacterViewModel>, SortingDefinitions.SortingButtonState>();
            talisimanSortStates = new Dictionary<SortingParameter<PlayerTalismanViewModel>, SortingDefinitions.SortingButtonState>();
            echoSortStates = new Dictionary<SortingParameter<PlayerMaterialViewModel>, SortingDefinitions.SortingButtonState>();
            runeSortStates = new Dictionary<SortingParameter<PlayerMaterialViewModel>, SortingDefinitions.SortingButtonState>();
            fragmentSortStates = new Dictionary<SortingParameter<FragmentViewModel>, SortingDefinitions.SortingButtonState>();

            var charSortings = PlayerCharacterViewModel.GetSortingParameters();
            for (int i = 0; i < charSortings.Length; i++)
            {
                // Characters and sacrifice characters share one parameter set but keep separate
                // states, as do echoes and runes below. Add throws if a parameter list contains
                // the same key twice.
                charSortStates.Add(charSortings[i], SortingDefinitions.SortingButtonState.DISABLED);
                sacrCharSortStates.Add(charSortings[i], SortingDefinitions.SortingButtonState.DISABLED);
            }

            var talismanSortings = PlayerTalismanViewModel.GetSortingParameters();
            for (int i = 0; i < talismanSortings.Length; i++)
            {
                talisimanSortStates.Add(talismanSortings[i], SortingDefinitions.SortingButtonState.DISABLED);
            }

            var echoSortings = ItemViewModel.GetSortingParameters<PlayerMaterialViewModel>();

            for (int i = 0; i < echoSortings.Length; i++)
            {
                echoSortStates.Add(echoSortings[i], SortingDefinitions.SortingButtonState.DISABLED);
                runeSortStates.Add(echoSortings[i], SortingDefinitions.SortingButtonState.DISABLED);
            }

            var fragmentSortings = FragmentViewModel.GetSortingParameters();

            for (int i = 0; i < fragmentSortings.Length; i++)
            {
                fragmentSortStates.Add(fragmentSortings[i], SortingDefinitions.SortingButtonState.DISABLED);
            }
        }
    }

    public SortingManager()
    {
        // Both maps start empty and are filled lazily through GetOrCreateSortingParams and
        // CreatePriorityFor.
        sortStatesByPlayer = new Dictionary<PlayerType, SortingParamStates>();
        priorityDictionary = new Dictionary<UIConstants.AssetItemType, SortingPriority>();
    }

    /// <summary>
    /// Returns the same instance for a player type on every call, creating and storing it on first
    /// use, so changes made through it persist for that player type while this manager lives.
    /// </summary>
    public SortingParamStates GetOrCreateSortingParams(PlayerType playerType = PlayerType.LocalPlayer)
    {
        SortingParamStates sortingParams = null;
        if (sortStatesByPlayer.TryGetValue(playerType, out sortingParams) == false)
        {
            sortingParams = new SortingParamStates();
            sortStatesByPlayer.Add(playerType, sortingParams);
        }
        return sortingParams;
    }

    /// <summary>
    /// For the list kind given by dataType, it rebuilds that map with the same keys and the state
    /// the widget reports for each key's sortingValue, then stores the new map. Data types without
    /// a case leave every map unchanged, and the states are returned either way.
    /// </summary>
    public SortingParamStates UpdateSortState(PlayerType playerType, SimDataTypes dataType, ScrollableListMenuWidget listMenuWidget)
    {
        var sortStates = GetOrCreateSortingParams(playerType);
        switch (dataType)
        {
            case SimDataTypes.Characters:

                // A new map is built and swapped in rather than editing the map being enumerated;
                // code still holding the old map keeps the old states.
                Dictionary<SortingParameter<PlayerCharacterViewModel>, SortingDefinitions.SortingButtonState> newCharStates = new Dictionary<SortingParameter<PlayerCharacterViewModel>, SortingDefinitions.SortingButtonState>();
                foreach (var charSortState in sortStates.charSortStates)
                {
                    var state = listMenuWidget.GetState(charSortState.Key.sortingValue);
                    newCharStates.Add(charSortState.Key, state);
                }
                sortStates.charSortStates = newCharStates;
                break;
            case SimDataTypes.Talisman:
                Dictionary<SortingParameter<PlayerTalismanViewModel>, SortingDefinitions.SortingButtonState> newTalismanStates = new Dictionary<SortingParameter<PlayerTalismanViewModel>, SortingDefinitions.SortingButtonState>();
                foreach (var talismanSortState in sortStates.talisimanSortStates)
                {
                    var state = listMenuWidget.GetState(talismanSortState.Key.sortingValue);
                    newTalismanStates.Add(talismanSortState.Key, state);
                }
                sortStates.talisimanSortStates = newTalismanStates;
                break;
            case SimDataTypes.Echoes:
                Dictionary<SortingParameter<PlayerMaterialViewModel>, SortingDefinitions.SortingButtonState> newEchoStates = new Dictionary<SortingParameter<PlayerMaterialViewModel>, SortingDefinitions.SortingButtonState>();
                foreach (var echoSortState in sortStates.echoSortStates)
                {
                    var state = listMenuWidget.GetState(echoSortState.Key.sortingValue);
                    newEchoStates.Add(echoSortState.Key, state);
                }
                sortStates.echoSortStates = newEchoStates;
                break;
            case SimDataTypes.Runes:
                Dictionary<SortingParameter<PlayerMaterialViewModel>, SortingDefinitions.SortingButtonState> newRuneStates = new Dictionary<SortingParameter<PlayerMaterialViewModel>, SortingDefinitions.SortingButtonState>();
                foreach (var runeSortState in sortStates.runeSortStates)
                {
                    var state = listMenuWidget.GetState(runeSortState.Key.sortingValue);
                    newRuneStates.Add(runeSortState.Key, state);
                }
                sortStates.runeSortStates = newRuneStates;
                break;
            case SimDataTypes.Fragments:
                Dictionary<SortingParameter<FragmentViewModel>, SortingDefinitions.SortingButtonState> newFragmentStates = new Dictionary<SortingParameter<FragmentViewModel>, SortingDefinitions.SortingButtonState>();
                foreach (var fragmentSortState in sortStates.fragmentSortStates)
                {
                    var state = listMenuWidget.GetState(fragmentSortState.Key.sortingValue);
                    newFragmentStates.Add(fragmentSortState.Key, state);
                }
                sortStates.fragmentSortStates = newFragmentStates;
                break;
        }
        return sortStates;
    }

    /// <summary>
    /// Same copy-back as UpdateSortState, but for the sacrifice character map and always for the
    /// local player.
    /// </summary>
    public void SaveSacrificeSortOptions(ScrollableListMenuWidget listMenuWidget)
    {
        var sortStates = GetOrCreateSortingParams(PlayerType.LocalPlayer);

        Dictionary<SortingParameter<PlayerCharacterViewModel>, SortingDefinitions.SortingButtonState> newCharStates = new Dictionary<SortingParameter<PlayerCharacterViewModel>, SortingDefinitions.SortingButtonState>();
        foreach (var charSortState in sortStates.sacrCharSortStates)
        {
            var state = listMenuWidget.GetState(charSortState.Key.sortingValue);
            newCharStates.Add(charSortState.Key, state);
        }
        sortStates.sacrCharSortStates = newCharStates;
    }

    /// <summary>
    /// Get-or-create: when an entry already exists, defaultPriority is ignored and the existing
    /// priority is kept.
    /// </summary>
    private SortingPriority CreatePriorityFor(UIConstants.AssetItemType type, SimItemAffinityTypes defaultPriority = SimItemAffinityTypes.Present)
    {
        SortingPriority sortingPriority = null;
        if (priorityDictionary.TryGetValue(type, out sortingPriority) == false)
        {
            sortingPriority = new SortingPriority(type, defaultPriority);
            priorityDictionary.Add(type, sortingPriority);
        }

        return sortingPriority;
    }

    /// <summary>
    /// Only entries that already exist are reset. Each gets Present in its first slot, which with
    /// the fixed tail gives the order Present, Past, Future, Space, Void, FreeSlot, None.
    /// </summary>
    public void ResetAllPriorities()
    {
        foreach (var entry in priorityDictionary)
        {
            entry.Value.SetPriority(SimItemAffinityTypes.Present);
        }
    }

    public void SetPriority(UIConstants.AssetItemType type, SimItemAffinityTypes priority = SimItemAffinityTypes.Present)
    {
        SortingPriority sortingPriority = null;
        if (priorityDictionary.TryGetValue(type, out sortingPriority))
        {
            sortingPriority.SetPriority(priority);
        }
        else
        {
            // Creating the entry with the wanted priority as its default puts it in the first
            // slot, the same result SetPriority gives an existing entry.
            CreatePriorityFor(type, priority);
        }
    }

    /// <summary>
    /// Creates a Present-first entry for a type not seen before. Example: after SetPriority(type,
    /// Void), Void gives 0, Present 1, Past 2 and None 7.
    /// </summary>
    public int GetAffinitySortIndex(UIConstants.AssetItemType type, SimItemAffinityTypes affinity)
    {
        SortingPriority sortingPriority = null;
        if (priorityDictionary.TryGetValue(type, out sortingPriority) == false)
        {
            sortingPriority = CreatePriorityFor(type, SimItemAffinityTypes.Present);
        }
        return sortingPriority.GetAffinitySortIndex(affinity);
    }

    public bool IsPriorityAffinityChanged(UIConstants.AssetItemType itemType, SimItemAffinityTypes newAffinity)
    {
        // Ignore Free Slot
        SortingPriority sortingPriority = null;
        if (priorityDictionary.TryGetValue(itemType, out sortingPriority) == false)
        {
            sortingPriority = CreatePriorityFor(itemType, SimItemAffinityTypes.Present);
        }

        // Because == is left-associative, the second test reads (newAffinity == FreeSlot) ==
        // false. The result is true when newAffinity is already the priority or is anything but
        // FreeSlot, and false only for FreeSlot when FreeSlot is not the current priority.
        return sortingPriority.Priority == newAffinity
            || newAffinity == SimItemAffinityTypes.FreeSlot == false;
    }

    private partial class SortingPriority
    {
        public SortingPriority(UIConstants.AssetItemType dataType, SimItemAffinityTypes defaultPriority)
        {
            this.dataType = dataType;
            // Slot 0 holds the chosen priority and the rest is a fixed order. The chosen value
            // appears again later, but the search returns its first match, e.g. with Past as
            // default, Past gives 0, Present 1 and Future 3.
            priorityList = new SimItemAffinityTypes[]
            {
                defaultPriority,
                SimItemAffinityTypes.Present,
                SimItemAffinityTypes.Past,
                SimItemAffinityTypes.Future,
                SimItemAffinityTypes.Space,
                SimItemAffinityTypes.Void,
                SimItemAffinityTypes.FreeSlot,
                SimItemAffinityTypes.None
            };
        }

        /// <summary>
        /// Written only by PrioritizeAffinity, and true only after that call changed Priority.
        /// </summary>
        public bool IsPriorityChanged { get; private set; }

        public void SetPriority(SimItemAffinityTypes type)
        {
            // Only the first slot changes; the fixed tail stays as built by the constructor.
            priorityList[0] = type;
        }

        public int GetAffinitySortIndex(SimItemAffinityTypes type)
        {
            for (int i = 0; i < priorityList.Length; i++)
            {
                if (priorityList[i] == type)
                {
                    return i;
                }
            }
            // An affinity not in the list gets Length, which is 8, so it sorts after every listed
            // affinity.
            return priorityList.Length;
        }

        /// <summary>
        /// When type is already the priority or is FreeSlot, Priority stays unchanged and
        /// IsPriorityChanged is cleared. Otherwise Priority is set and the flag raised.
        /// </summary>
        public void PrioritizeAffinity(SimItemAffinityTypes type)
        {
            if (Priority == type)
            {
                IsPriorityChanged = false;
                return;
            }

            if (type == SimItemAffinityTypes.FreeSlot)
            {
                IsPriorityChanged = false;
                return;
            }
            Priority = type;

            IsPriorityChanged = true;
        }
    }

    /// <summary>
    /// Hides the inherited static method with new and delegates to the singleton's static reset.
    /// </summary>
    public static new void ResetStaticVariables()
    {
        Singleton<SortingManager>.SingletonResetStaticVariables();
    }

    public int GetShardSortIndex(SimEchoDefinition def)
    {
        // Uses the max-level flag of the character currently selected on the inventory screen,
        // obtained through the service locator.
        var isMaxLevel = BlackcombServiceLocator.Get<InventoryScreen>().CurrentSelectedChar.IsMaxLevel;
        return GetShardSortIndex(def, isMaxLevel);
    }

    /// <summary>
    /// Lower indexes sort first. Ability power-up shards get 0 at max level and 1 below it, other
    /// non-evolution shards get the opposite, and evolution materials always get 2. abilityPowerUp
    /// is tested first, so a definition with both flags counts as a power-up.
    /// </summary>
    public int GetShardSortIndex(SimEchoDefinition def, bool isMaxLevel)
    {
        if (def.abilityPowerUp)
        {
            return isMaxLevel ? 0 : 1;
        }
        else if (def.isEvolutionMaterial)
        {
            return 2;
        }
        else
        {
            return isMaxLevel ? 1 : 0;
        }
    }
}
