/*
 * Holds sorting state for the sort screens. Button states are kept per player type, with one map
 * per asset list: characters, sacrifice characters, talismans, echoes, runes and fragments. Each
 * map is keyed by a sorting parameter over that list's view model. A separate priority per asset
 * item type records the affinity that sorts first.
 */
using Lornetro;
using System.Collections.Generic;

public partial class SortingManager
{
    /// <summary>
    /// One set of button states per player type, so each player type remembers its own sort
    /// choices.
    /// </summary>
    private Dictionary<PlayerType, SortingParamStates> sortStatesByPlayer;
    private Dictionary<UIConstants.AssetItemType, SortingPriority> priorityDictionary;

    public partial class SortingParamStates
    {
        /// <summary>
        /// Echoes and runes share the material view model type but keep separate state maps.
        /// </summary>
        public Dictionary<SortingParameter<PlayerCharacterViewModel>, SortingDefinitions.SortingButtonState> charSortStates;
        public Dictionary<SortingParameter<PlayerCharacterViewModel>, SortingDefinitions.SortingButtonState> sacrCharSortStates;
        public Dictionary<SortingParameter<PlayerTalismanViewModel>, SortingDefinitions.SortingButtonState> talisimanSortStates;
        public Dictionary<SortingParameter<PlayerMaterialViewModel>, SortingDefinitions.SortingButtonState> echoSortStates;
        public Dictionary<SortingParameter<PlayerMaterialViewModel>, SortingDefinitions.SortingButtonState> runeSortStates;
        public Dictionary<SortingParameter<FragmentViewModel>, SortingDefinitions.SortingButtonState> fragmentSortStates;
    }

    private partial class SortingPriority
    {
        private UIConstants.AssetItemType dataType;
        private SimItemAffinityTypes[] priorityList;

        // The affinity sorted first.
        public SimItemAffinityTypes Priority
        {
            // Requires priorityList to have at least one element, since index 0 is read directly.
            get { return priorityList[0]; }
            // Replaces the first entry only; the rest of the order is left as it is.
            private set { priorityList[0] = value; }
        }
    }
}
