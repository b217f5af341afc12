using System.Collections.Generic;

public partial class LetterBoxEffect
{
    // Who asks for the letter box; it shows while anyone does.
    public enum Trigger
    {
        GAMEPLAYSCREEN,
        TUTORIAL,
    }

    private Dictionary<Trigger, int> countReferences;
}
