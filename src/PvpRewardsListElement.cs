/*
 * Fills one PvP reward row from a PvpRewardViewModel: it binds the reward definition, sets the
 * rank box and the highlight state, then shows one pooled item view per transaction parameter of
 * the reward. The grid's children are first grown or shrunk to match the parameter count. Each
 * child is then configured by index, and finally the grid is repositioned.
 */
using online.common.services.itemtx;
using PathologicalGames;
using TalviNia.Tags;
using System.Collections.Generic;
using UnityEngine;

public class PvpRewardsListElement : ScrollableListElement
{
    private RewardDefContext context;

    private StateCollection stateCollection;

    private const string REWARDSUIPOOL = "PvpUIPool";

    private const string REWARDELEMENT = "PvpRewardViewElement";

    [RagTag("Reward_Grid")]
    private UIGrid rewardGrid;

    [RagTag("Container - Rank")]
    private GameObject rankContainer;

    private void Awake()
    {
        context = GetComponent<RewardDefContext>();

        stateCollection = GetComponent<StateCollection>();
    }

    public override void Configure()
    {
        PvpRewardViewModel vm = Data as PvpRewardViewModel;

        if (vm.isCentered)
        {
            ScrollableList.centeredChild = transform;
        }

        context.Data = vm.rewardDef;

        // The rank container is hidden when the reward needs rank 0.
        rankContainer.gameObject.SetActive(vm.rewardDef.rankNeeded != 0);

        if (vm.rewardDef.isHighlighted)
        {
            stateCollection.SetState("highlighted", false);
        }
        else
        {
            stateCollection.SetToDefaultState();
        }

        List<ItemTxParamDTO> pDtoList = BlackcombOnlineManager.Instance.Client.ItemTxClient.GetItemTxParamsFromItemTxId(vm.rewardDef.reward);

        // Positive means too few children and negative means too many; for example, 3 parameters
        // and 5 children give -2.
        int childDif = (pDtoList.Count - rewardGrid.transform.childCount);

        if (childDif >= 0)
        {
            for (int i = 0; i < childDif; i++)
            {
                SpawnViewElement();
            }
        }
        else
        {
            int count = rewardGrid.GetChildList().Count;

            // Removes from the end: with 5 children and childDif -2, the children at indices 4 and
            // 3 are destroyed. DestroyImmediate makes the child count drop at once, so the indexed
            // loop below sees only the kept children.
            for (int i = 1; i <= -childDif; i++)
            {
                Transform child = rewardGrid.GetChild(count - i);

                DestroyImmediate(child.gameObject);
            }
        }

        string itemDefs = string.Empty;

        for (int i = 0; i < pDtoList.Count; i++)
        {
            ItemTxParamDTO pDto = pDtoList[i];

            ItemViewModel model;
            Lornetro.SimItemDefinition def;

            Lornetro.SimDataTypes dataType = BlackcombOnlineManager.Instance.Client.InventoryClient.GetSimDataType(pDto.in_ItemDef_id);

            // Resource types get a bare definition built from the id; every other type is looked
            // up in the tunable data.
            if (dataType == Lornetro.SimDataTypes.ResourceType)
            {
                def = new Lornetro.SimItemDefinition(dataType)
                {
                    id = (int)pDto.in_ItemDef_id
                };


                model = new ItemViewModel(def, InventoryTools.ItemDefIdToSimLootType(pDto.in_ItemDef_id), pDto.outChangeQuantity);
            }
            else
            {
                def = GameLoader.DataManager.GetTunableObjectOfType(dataType, (int)pDto.in_ItemDef_id, 1) as Lornetro.SimItemDefinition;

                model = new ItemViewModel(def, pDto.outChangeQuantity);
            }

            // Collects the parameter ids for the object name set below; for example, ids 12 and 15
            // give "-12-15".
            itemDefs += "-" + pDto.id;

            Transform child = rewardGrid.transform.GetChild(i);

            // The item view sits on the second child of each spawned element.
            child.GetChild(1).GetComponent<ItemView>().Configure(model, vm.onPressHandler, vm.onDragHandler);

            child.localScale = Vector3.one;
        }

        gameObject.name = vm.rewardDef.name + " - " + itemDefs;

        rewardGrid.Reposition();
    }

    private void SpawnViewElement()
    {
        // New elements come from the pool and are parented under the grid at its position.
        Transform child = PoolManager.Pools[REWARDSUIPOOL].Spawn(REWARDELEMENT, rewardGrid.transform.position, Quaternion.identity, rewardGrid.transform);
    }
}
