// Animator triggers of the loot chest dropped at the end of a battle.
public static class PackAnims
{
    public const string FALLING_ANIM = "Falling";
}
