public partial class TestSelectLocationNode
{
    /// <summary>
    /// The choices for selectLocationPolicy, which defaults to FirstNotClear.
    /// </summary>
    public enum SelectLevelPolicy
    {
        FirstNotClear,
        FirstNotComplete
    }

    public SelectLevelPolicy selectLocationPolicy = SelectLevelPolicy.FirstNotClear;
}
