/*
 * Builds the scrollable list of player materials (echoes or runes) that feeds a power up, and
 * tracks which of them are being spent. Configure turns item instances into element models with
 * FormatData, orders them with SortItemData and loads them. A click records the clicked model in
 * currentElementModel and reports it to PowerUpScreen. Feeder value changes then apply to that
 * model, update activeMaterials and raise OnMaterialsChanged with the item references from
 * GetPowerUpItemReferences. OnFeederValueChanged therefore relies on a selectable element having
 * been clicked first.
 */
using System.Collections.Generic;
using System.Linq;
using Lornetro;
using blackcomb.common.services.inventory;
using online.common.services.itemtx;

/// We use ScrollableList.SelectableListElement on list elements, therefore class is derived from SelectableItemsScrollableList.
public partial class MaterialsScrollableList : SelectableItemsScrollableList
{
    [UnityEngine.SerializeField]
    private ScrollableFeederCounterWidget feederWidget;

    private MaterialListElement.MaterialListElementModel currentElementModel;
    [UnityEngine.SerializeField]
    private ScrollableListMenuWidget listMenuWidget;

    /// <summary>
    /// Fetched once on the first Configure and reused on later calls.
    /// </summary>
    private SortingParameter<PlayerMaterialViewModel>[] itemSortingParams = null;

    /// <summary>
    /// Holds the subset of materialsList currently set to be spent. Its order is the order of the
    /// power-up references, and GetActiveMaterial looks only at its first entry.
    /// </summary>
    private readonly List<MaterialListElement.MaterialListElementModel> activeMaterials = new List<MaterialListElement.MaterialListElementModel>();
    private readonly List<MaterialListElement.MaterialListElementModel> materialsList = new List<MaterialListElement.MaterialListElementModel>();

    /// <summary>
    /// Starts with an empty handler so UpdateMaterials can raise the event without a null check.
    /// </summary>
    public event System.Action<ItemTxCommandPowerUp.ItemReference[]> OnMaterialsChanged = (itemReferences) => { };

    // Callback function to evaluate wheter certain material is selectable.
    // (Some materials are not during material pre-selection step.)
    private System.Func<PlayerMaterialViewModel, bool> selectableEvaluator = null;

    // https://stackoverflow.com/questions/6242699/what-is-a-lambda-expression-in-c
    public List<System.Func<PlayerMaterialViewModel, PlayerMaterialViewModel, int>> itemSortFuncs = new List<System.Func<PlayerMaterialViewModel, PlayerMaterialViewModel, int>>();

    /// <summary>
    /// Method initialize material list implementation (with sorting functionality)
    /// </summary>
    /// <param name="materials">List of player materials.</param>
    /// <param name="listType">Material list type (echo or rune).</param>
    /// <param name="selectableEvaluator">Callback function to evaluate wheter certain material is selectable.</param>
    public void Configure(List<ItemInstanceDTO> materials, ListType listType, System.Func<PlayerMaterialViewModel, bool> selectableEvaluator)
    {
        // MaterialType decides both the item type given to each view model and which set of saved
        // sort states SortItemData reads.
        MaterialType = listType;

        this.selectableEvaluator = selectableEvaluator;

        if (itemSortingParams == null)
        {
            itemSortingParams = ItemViewModel.GetSortingParameters<PlayerMaterialViewModel>();
        }

        listMenuWidget.Configure(itemSortingParams);
        listMenuWidget.OnParameterChange += OnSortingChanged;

        // Both lists are cleared so a repeated Configure rebuilds from the new materials instead
        // of appending to the old ones.
        activeMaterials.Clear();
        materialsList.Clear();

        FormatData(materials);
        SortItemData();
        if (materialsList != null)
            LoadList(materialsList);
    }

    /// <summary>
    /// Tears down the loaded list and saves the widget's sort selection in SortingManager under the
    /// current player type and material type. It then rebuilds the comparers from that saved state,
    /// re-sorts materialsList and reloads it.
    /// </summary>
    public void OnSortingChanged()
    {
        DisposeList();
        PlayerType playerType = BlackcombServiceLocator.Get<InventoryScreen>().Payload.playerType;
        Singleton<SortingManager>.Instance.UpdateSortState(playerType,
            MaterialType == ListType.ECHO ? global::Lornetro.SimDataTypes.ECHO : global::Lornetro.SimDataTypes.POWER_UP_RUNE,
            listMenuWidget);
        SortItemData();
        if (materialsList != null)
            LoadList(materialsList);
    }

    private void FormatData(List<ItemInstanceDTO> materials)
    {
        for (int i = 0; i < materials.Count; i++)
        {
            ItemInstanceDTO itemData = materials[i];
            
            // Materials with zero or negative quantity get no row.
            if (itemData.quantity <= 0)
            {
                continue;
            }

            global::Lornetro.SimDataTypes itemType =
                MaterialType == ListType.ECHO ? global::Lornetro.SimDataTypes.ECHO : global::Lornetro.SimDataTypes.POWER_UP_RUNE;

            PlayerMaterialViewModel model = new PlayerMaterialViewModel(itemData, itemType);
            // The element model gets the instance quantity, which GetPowerUpItemReferences later
            // uses as amount.
            MaterialListElement.MaterialListElementModel elementModel = new MaterialListElement.MaterialListElementModel(model, itemData.quantity);
            // set flag for eceh element in the list to show if element can be selected
            if (selectableEvaluator(model))
                elementModel.selectable = true;                
            else
                elementModel.selectable = false;

            materialsList.Add(elementModel);            
        }
    }

    /// <summary>
    /// The base click handling runs for every element, but only a selectable one becomes
    /// currentElementModel and is sent to PowerUpScreen.
    /// </summary>
    public override void OnItemClick(SelectableItemsScrollableList.SelectableListElement selectedElement)
    {
        base.OnItemClick(selectedElement);

        MaterialListElement.MaterialListElementModel elementModel = selectedElement.Data as MaterialListElement.MaterialListElementModel;
        if (elementModel.selectable == false) { return; }
        currentElementModel = elementModel;

        BlackcombServiceLocator.Get<PowerUpScreen>().OnItemSelected(currentElementModel);
    }

    public void OnFeederValueChanged(long feederValue)
    {
        // The feeder value is how many of the material are used. For example, amount 10 and a
        // feeder value of 3 give afterUpdateAmount 7, and the reference built later has Quantity
        // 3.
        currentElementModel.afterUpdateAmount = currentElementModel.amount - feederValue;

        // Membership follows isInRecipe. The model is added once when it enters the recipe and
        // removed when it leaves, so the list holds no duplicates.
        if (!activeMaterials.Contains(currentElementModel) && currentElementModel.isInRecipe)
        {
            activeMaterials.Add(currentElementModel);
        }
        else if (activeMaterials.Contains(currentElementModel) && !currentElementModel.isInRecipe)
        {
            activeMaterials.Remove(currentElementModel);
        }

        this.UpdateMaterials();
        UpdateListElements();
    }

    /// <summary>
    /// activeMaterials[0] is read directly, so at least one active material is expected. It is
    /// returned only when it is an evolution material, otherwise the result is null.
    /// </summary>
    public MaterialListElement.MaterialListElementModel GetActiveMaterial()
    {
        MaterialListElement.MaterialListElementModel activeMaterial = activeMaterials[0];

        // For now return just first evo. material
        if (activeMaterial.materialModel.IsEvoMaterial)
        {
            return activeMaterial;
        }
        else
        {
            return null;
        }
    }

    public void ClearActiveMaterials()
    {
        // Each active model is unselected and its afterUpdateAmount is restored to amount before
        // the list is emptied, so listeners then receive an empty reference array.
        for (int i = 0; i < activeMaterials.Count; ++i)
        {
            activeMaterials[i].selected = false;
            activeMaterials[i].afterUpdateAmount = activeMaterials[i].amount;
        }
        activeMaterials.Clear();
        this.UpdateMaterials();
        UpdateListElements();
    }

    private void UpdateMaterials()
    {
        OnMaterialsChanged(GetPowerUpItemReferences());
    }

    /// <summary>
    /// Method to return mterial instances used to request power up from 
    /// power up screen. 
    /// </summary>
    /// <returns></returns>
    public ItemTxCommandPowerUp.ItemReference[] GetPowerUpItemReferences()
    {
        // Quantity is amount minus afterUpdateAmount, which is the feeder value last applied to
        // that material.
        ItemTxCommandPowerUp.ItemReference[] references = new ItemTxCommandPowerUp.ItemReference[activeMaterials.Count];
        for (int i = 0; i < activeMaterials.Count; ++i)
        {
            ItemViewModel model = activeMaterials[i].materialModel;

            references[i] = new ItemTxCommandPowerUp.ItemReference
            {
                ReferenceID = model.ItemDefId,
                Quantity = activeMaterials[i].amount - activeMaterials[i].afterUpdateAmount,
                ItemInstanceId = activeMaterials[i].materialModel.ItemDTO.id
            };            
        }

        return references;
    }

    /// <summary>
    /// Rebuilds the comparer chain on every call. When the sort menu is active and the list holds
    /// echoes, the saved per-parameter states are used in dictionary enumeration order. Otherwise a
    /// fixed default chain for echoes or runes is used. In every case name ascending is appended as
    /// the final tie-breaker.
    /// </summary>
    private void SortItemData()
    {
        itemSortFuncs.Clear();
        PlayerType playerType = BlackcombServiceLocator.Get<InventoryScreen>().Payload.playerType;
        SortingManager.SortingParamStates sortState = Singleton<SortingManager>.Instance.GetOrCreateSortingParams(playerType);
        Dictionary<SortingParameter<PlayerMaterialViewModel>, SortingDefinitions.SortingButtonState> sortingMatricies =
            MaterialType == ListType.ECHO ? sortState.echoSortStates : sortState.runeSortStates;

        if (listMenuWidget.IsSortActive)
        {
            if (MaterialType == ListType.ECHO)
            {
                foreach (KeyValuePair<SortingParameter<PlayerMaterialViewModel>, SortingDefinitions.SortingButtonState> kp in sortingMatricies)
                {
                    switch (kp.Value)
                    {
                        // Inside the foreach, this continue skips to the next sorting parameter.
                        case SortingDefinitions.SortingButtonState.DISABLED: continue;
                        case SortingDefinitions.SortingButtonState.ACTIVE_ASC:
                            itemSortFuncs.Add(kp.Key.ascSortFunc);
                            break;
                        case SortingDefinitions.SortingButtonState.ACTIVE_DESC:
                            itemSortFuncs.Add(kp.Key.descSortFunc);
                            break;
                    }
                }
            }
        }
        else
        {
            if (MaterialType == ListType.ECHO)
            {
                itemSortFuncs.Add(PlayerMaterialViewModel.AbilityEchoSorter);
                itemSortFuncs.Add(PlayerMaterialViewModel.EvolutionMaterialSortAsc);
                itemSortFuncs.Add(ItemViewModel.ClassSorterAsc);
                itemSortFuncs.Add(ItemViewModel.StarsSorterDesc);
            }
            else if (MaterialType == ListType.RUNE)
            {
                itemSortFuncs.Add(PlayerMaterialViewModel.EvolutionMaterialSortAsc);
                itemSortFuncs.Add(ItemViewModel.ClassSorterAsc);
                itemSortFuncs.Add(ItemViewModel.StarsSorterDesc);
            }
        }
        itemSortFuncs.Add(ItemViewModel.NameSorterAsc);
        // List.Sort is not stable, so items that compare equal under every comparer, names
        // included, may appear in any order.
        materialsList.Sort(ItemsSortFunc);
    }

    /// <summary>
    /// For example, if the first comparer returns 0 for two runes of the same evolution status, the
    /// class comparer is tried next, then stars, then name. The method returns 0 only when all of
    /// them tie.
    /// </summary>
    public int ItemsSortFunc(MaterialListElement.MaterialListElementModel x, MaterialListElement.MaterialListElementModel y)
    {
        for (int i = 0; i < itemSortFuncs.Count; i++)
        {
            int result = itemSortFuncs[i](x.materialModel, y.materialModel);
            if (result != 0)
                return result;
        }
        return 0;
    }
}
