/*
 * Presents a talisman definition at a given level: its stats, set effect, type, evolution data,
 * and a family of static comparers for sorting lists. A constructor looks up the unleveled table
 * definition by id and keeps it as BaseSimDefinition. It then stores a level-specific
 * SimTalismanDefinition built from that entry as the inherited simDefinition. Every property and
 * comparer reads through SimDefinition.
 */
using Lornetro;
using blackcomb.common;
using System;
public class TalismanViewModel: ItemViewModel
{
	/// <summary>
	/// Null if the inherited definition is not a SimTalismanDefinition; every member below
	/// dereferences it.
	/// </summary>
	protected SimTalismanDefinition SimDefinition {
		get {
			return this.simDefinition as SimTalismanDefinition;
		}
	}
	/// <summary>
	/// The unleveled definition from the talisman table, kept so that leveled copies can be rebuilt
	/// from it.
	/// </summary>
	protected SimTalismanDefinition BaseSimDefinition {
		get;
		set;
	}
	/// <summary>
	/// The cap depends on the star tier of the current definition, not on the talisman id.
	/// </summary>
	public long MaxLevel {
		get {
			return GlobalVars.MaxLevelForTalismanTier(this.SimDefinition.starLevel);
		}
	}
	/// <summary>
	/// True when the current definition names a next evolution step.
	/// </summary>
	public bool HasEvolution {
		get {
			return this.SimDefinition.EvolutionProgression != null;
		}
	}
	public SimTalismanDefinition EvolutionProgression {
		get {
			return this.SimDefinition.EvolutionProgression;
		}
	}
	public SimRecipeDefinition EvolutionRecipe {
		get {
			return this.SimDefinition.EvolutionRecipe;
		}
	}
	public SimTalismanSetEffectDefinition EffectDefinition {
		get {
			return this.SimDefinition.EffectDefinition;
		}
	}
	public int SetEffectId {
		get {
			return this.SimDefinition.setEffectId;
		}
	}
	public string TalismanType {
		get {
			return this.SimDefinition.talismanType;
		}
	}
	/// <summary>
	/// Overrides the item level with the definition's level, so it follows whatever level the
	/// definition was built for.
	/// </summary>
	public override int Level {
		get {
			return this.SimDefinition.level;
		}
	}
	public int HP {
		get {
			return this.SimDefinition.hp;
		}
	}
	public int ATK {
		get {
			return this.SimDefinition.atk;
		}
	}
	public int DEF {
		get {
			return this.SimDefinition.def;
		}
	}
	public int AP {
		get {
			return this.SimDefinition.ap;
		}
	}
	public int MR {
		get {
			return this.SimDefinition.mr;
		}
	}
	public int SP {
		get {
			return this.SimDefinition.sp;
		}
	}
	public static int TypeSorterAsc(TalismanViewModel x, TalismanViewModel y)
	{
		// String CompareTo is culture-sensitive.
		return x.SimDefinition.talismanType.CompareTo(y.SimDefinition.talismanType);
	}
	/// <summary>
	/// Each Desc comparer swaps the arguments of its Asc partner rather than negating the result.
	/// </summary>
	public static int TypeSorterDesc(TalismanViewModel x, TalismanViewModel y)
	{
		return y.SimDefinition.talismanType.CompareTo(x.SimDefinition.talismanType);
	}
	public static int SetEffectSorter(TalismanViewModel x, TalismanViewModel y)
	{
		return x.SimDefinition.setEffectId.CompareTo(y.SimDefinition.setEffectId);
	}
	public static int LevelSorterAsc(TalismanViewModel x, TalismanViewModel y)
	{
		return x.SimDefinition.level.CompareTo(y.SimDefinition.level);
	}
	/// <summary>
	/// With levels 3 and 5, LevelSorterAsc returns a negative number, putting 3 first, while
	/// LevelSorterDesc compares 5 with 3, returns a positive number and puts 5 first.
	/// </summary>
	public static int LevelSorterDesc(TalismanViewModel x, TalismanViewModel y)
	{
		return y.SimDefinition.level.CompareTo(x.SimDefinition.level);
	}
	public static int StarsSorterAsc(TalismanViewModel x, TalismanViewModel y)
	{
		return x.SimDefinition.starLevel.CompareTo(y.SimDefinition.starLevel);
	}
	public static int StarsSorterDesc(TalismanViewModel x, TalismanViewModel y)
	{
		return y.SimDefinition.starLevel.CompareTo(x.SimDefinition.starLevel);
	}
	/// <summary>
	/// Cost ordering uses the definition's lootValue.
	/// </summary>
	public static int CostSorterAsc(TalismanViewModel x, TalismanViewModel y)
	{
		return x.SimDefinition.lootValue.CompareTo(y.SimDefinition.lootValue);
	}
	public static int CostSorterDesc(TalismanViewModel x, TalismanViewModel y)
	{
		return y.SimDefinition.lootValue.CompareTo(x.SimDefinition.lootValue);
	}
	public static int NameSorterAsc(TalismanViewModel x, TalismanViewModel y)
	{
		return x.SimDefinition.name.CompareTo(y.SimDefinition.name);
	}
	public static int FlaggedSorterAsc(TalismanViewModel x, TalismanViewModel y)
	{
		return x.SimDefinition.flagged.CompareTo(y.SimDefinition.flagged);
	}
	public static int FlaggedSorterDesc(TalismanViewModel x, TalismanViewModel y)
	{
		return y.SimDefinition.flagged.CompareTo(x.SimDefinition.flagged);
	}
	/// <summary>
	/// Four sort options labelled with TalismanSortingTypes enum names. In array order they are
	/// type, cost, star and level, with ids 0, 2, 3 and 1.
	/// </summary>
	public static SortingParameter<TalismanViewModel>[] GetSortingParameters()
	{
		SortingParameter<TalismanViewModel>[] array = new SortingParameter<TalismanViewModel>[4];
		array[0] = new SortingParameter<TalismanViewModel>(0, Lornetro.Chains.SortingDefinitions.TalismanSortingTypes.TYPE_SORT.ToString(), new Func<TalismanViewModel, TalismanViewModel, int>(TalismanViewModel.TypeSorterAsc), new Func<TalismanViewModel, TalismanViewModel, int>(TalismanViewModel.TypeSorterDesc));
		array[1] = new SortingParameter<TalismanViewModel>(2, Lornetro.Chains.SortingDefinitions.TalismanSortingTypes.COST_SORT.ToString(), new Func<TalismanViewModel, TalismanViewModel, int>(TalismanViewModel.CostSorterAsc), new Func<TalismanViewModel, TalismanViewModel, int>(TalismanViewModel.CostSorterDesc));
		array[2] = new SortingParameter<TalismanViewModel>(3, Lornetro.Chains.SortingDefinitions.TalismanSortingTypes.STAR_SORT.ToString(), new Func<TalismanViewModel, TalismanViewModel, int>(TalismanViewModel.StarsSorterAsc), new Func<TalismanViewModel, TalismanViewModel, int>(TalismanViewModel.StarsSorterDesc));
		array[3] = new SortingParameter<TalismanViewModel>(1, Lornetro.Chains.SortingDefinitions.TalismanSortingTypes.LEVEL_SORT.ToString(), new Func<TalismanViewModel, TalismanViewModel, int>(TalismanViewModel.LevelSorterAsc), new Func<TalismanViewModel, TalismanViewModel, int>(TalismanViewModel.LevelSorterDesc));
		return array;
	}
	public TalismanViewModel()
	{
	}
	/// <summary>
	/// Only talismanDefinition.id is used: the table entry with that id becomes the template, and
	/// the passed object itself is not kept. Level defaults to 1.
	/// </summary>
	public TalismanViewModel(SimTalismanDefinition talismanDefinition, int level = 1)
	{
		this.BaseSimDefinition = (GameLoader.DataManager.GetAllTunableObjectsOfType(SimDataTypes.Talisman, false)[talismanDefinition.id] as SimTalismanDefinition);
		this.simDefinition = new SimTalismanDefinition(this.BaseSimDefinition, level);
	}
	/// <summary>
	/// Same as the constructor above, but keyed by a raw id, which is narrowed to int to index the
	/// definition list.
	/// </summary>
	public TalismanViewModel(long simDefId, int level = 1)
	{
		this.BaseSimDefinition = (GameLoader.DataManager.GetAllTunableObjectsOfType(SimDataTypes.Talisman, false)[(int)simDefId] as SimTalismanDefinition);
		this.simDefinition = new SimTalismanDefinition(this.BaseSimDefinition, level);
	}
}
