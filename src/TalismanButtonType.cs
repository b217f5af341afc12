// The buttons of the panel of a talisman that is not equipped, in the order of
// its TalismanStateData.buttonActions.
public enum TalismanButtonType
{
    PowerUp,
    Evolve,
    Equip,
    Swap,
}
