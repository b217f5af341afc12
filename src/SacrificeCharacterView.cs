/// <summary>
/// The character view shown when a character is picked for sacrifice.
/// </summary>
public class SacrificeCharacterView : CharacterView {
}
