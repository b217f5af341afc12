// When a character swap passive counts its hit and damage rules.
public static class SimSwapCharacterProcessTurn
{
    public const string ProcessOnDamage = "ProcessOnDamage";
    public const string ProcessOnTurn = "ProcessOnTurn";
}
