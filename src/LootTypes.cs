// How a challenger's revive was paid for (the third value of its AgentRevived event).
public static class LootTypes
{
    public const int Currency = 2;
}
