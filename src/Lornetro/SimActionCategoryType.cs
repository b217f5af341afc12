namespace Lornetro
{
    public static class SimActionCategoryType
    {
        // Effects applied by an action whose interaction result counts: the basic (primary) actions.
        public const SimActionCategory ActionEffect = SimActionCategory.Primary;
    }
}
