namespace Lornetro
{
    // Or picks one edge by weight, And awards every edge, Duplicate awards the single edge again.
    public enum SimLootTableOperator
    {
        Or,
        And,
        Duplicate,
    }
}
