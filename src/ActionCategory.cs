using Lornetro;

// The action categories as the ability templates name them.
public static class ActionCategory
{
    public const SimActionCategory Attack = SimActionCategory.Primary;
}
