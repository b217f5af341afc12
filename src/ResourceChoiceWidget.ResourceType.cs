public partial class ResourceChoiceWidget
{
    // The resource a button pays with.
    public enum ResourceType
    {
        None,
        Stamina,
        Shards,
    }
}
