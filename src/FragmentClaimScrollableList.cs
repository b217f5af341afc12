/// <summary>
/// A SelectableItemsScrollableList subtype that adds no members of its own.
/// </summary>
public class FragmentClaimScrollableList : SelectableItemsScrollableList
{
}
