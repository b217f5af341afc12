/*
 * Shows one loot-table item reward. Configure finds the item definition by reward type and
 * reference ID among the tunable objects and passes a new view model to the tagged item view;
 * other Data does nothing.
 */
using System;
using Lornetro;
using blackcomb.common.services.loot;
using TalviNia.Tags;
using TalviNia;

public class RewardItemListElement: ScrollableListElement
{
	[RagTag("Reward_View")]
	private ItemView itemView;

	public override void Configure()
	{
		LootTableEvaluatorOutput.Item itemReward = Data as LootTableEvaluatorOutput.Item;
		if(itemReward != null)
		{
			SimTunableObject temp = GameLoader.DataManager.GetAllTunableObjectsOfType((SimDataTypes)itemReward.Type, (int)ID.SimIdBases.READABLE_BASE)[(int)itemReward.ReferenceID];
			SimItemDefinition itemDef = temp as SimItemDefinition;

			ItemViewModel viewModel = new ItemViewModel(itemDef, -1);
			itemView.Configure(viewModel);
		}
	}
}
