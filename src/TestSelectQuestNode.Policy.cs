public partial class TestSelectQuestNode
{
    /// <summary>
    /// The choices for selectQuestPolicy, which defaults to FirstNotClear.
    /// </summary>
    public enum SelectLevelPolicy
    {
        FirstNotClear,
        FirstNotComplete
    }

    public SelectLevelPolicy selectQuestPolicy = SelectLevelPolicy.FirstNotClear;
}
