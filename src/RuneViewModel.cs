/*
 * Material view model for a rune, built from a definition object, from a definition id looked up
 * in rune data, or from nothing.
 */
using Lornetro;
public class RuneViewModel: MaterialViewModel
{
	public RuneViewModel()
	{
	}
	public RuneViewModel(SimRuneDefinition srd)
	{
		this.simDefinition = srd;
	}
	public RuneViewModel(long simDefId)
	{
		// The id is narrowed to int before the lookup.
		SimRuneDefinition simRuneDefinition = GameLoader.DataManager.GetTunableObjectOfType(SimDataTypes.Runes, (long)((int)simDefId), false) as SimRuneDefinition;
		this.simDefinition = simRuneDefinition;
	}
	public SimRuneDefinition SimDefinition {
		get {
			return this.simDefinition as SimRuneDefinition;
		}
	}
}
