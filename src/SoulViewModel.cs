/*
 * Exposes a soul definition's loot table name and its model and material indexes. Each read goes
 * through SimDefinition, which is null unless a SimSoulDefinition was supplied.
 */
using Lornetro;
public class SoulViewModel: ItemViewModel
{
	protected SimSoulDefinition SimDefinition {
		get {
			return this.simDefinition as SimSoulDefinition;
		}
	}
	public string LootTableName {
		get {
			return this.SimDefinition.useTable;
		}
	}
	public int ModelIndex {
		get {
			return this.SimDefinition.modelIndex;
		}
	}
	public int MaterialIndex {
		get {
			return this.SimDefinition.materialIndex;
		}
	}
	public SoulViewModel()
	{
	}
	public SoulViewModel(SimSoulDefinition srd)
	{
		this.simDefinition = srd;
	}
}
