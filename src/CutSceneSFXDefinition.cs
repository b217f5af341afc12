// Class: CutSceneSFXDefinition
//
// A sound a story cut scene plays, by the name of its audio prefab.
//
public class CutSceneSFXDefinition
{
	public string SFX_PrefabName;
}
