public partial class CharacterPresentationScreen
{
    // Why a character is being presented.
    public enum Type
    {
        ACQUISITION,
        EVOLUTION,
        GACHA_RESULT,
    }

    private Type screenType;
}
