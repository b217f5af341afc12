// Class: CharacterActionVisualDataManager
//
// Holds the characters' action visual data for the whole game; GameLoader
// makes it while it loads the scriptable objects.
//
public class CharacterActionVisualDataManager : Singleton<CharacterActionVisualDataManager>
{
}
