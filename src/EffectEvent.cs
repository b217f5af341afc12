// The battle moments the arena plays an effect for.
public enum EffectEvent
{
    GOFIRST,
    GOSECOND,
    BIGHITENEMY,
    BIGHITYOU,
    KILLENEMY,
    KILLYOU,
    VICTORYENEMY,
    VICTORYYOU,
}
