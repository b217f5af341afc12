using Lornetro;

// Class: PlayerEchoViewModel
//
// An echo the player owns; sorts ability echoes ahead of the others.
//
public class PlayerEchoViewModel : EchoViewModel
{
	public static int AbilityEchoSorter(IPlayerItemViewModel x, IPlayerItemViewModel y)
	{
		SimEchoDefinition echo1 = GameLoader.DataManager.GetDatabaseSimItemDefinition((int)x.ItemDTO.itemDef_id) as SimEchoDefinition;
		SimEchoDefinition echo2 = GameLoader.DataManager.GetDatabaseSimItemDefinition((int)y.ItemDTO.itemDef_id) as SimEchoDefinition;
		bool ability1 = echo1 != null && echo1.abilityPowerUp;
		bool ability2 = echo2 != null && echo2.abilityPowerUp;
		return ability2.CompareTo(ability1);
	}
}
