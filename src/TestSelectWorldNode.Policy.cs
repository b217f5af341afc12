public partial class TestSelectWorldNode
{
    /// <summary>
    /// The choices for selectWorldPolicy, which defaults to FirstNotCleared.
    /// </summary>
    public enum SelectLevelPolicy
    {
        FirstNotCleared,
        FirstNotComplete
    }

    public SelectLevelPolicy selectWorldPolicy = SelectLevelPolicy.FirstNotCleared;
}
