/// <summary>
/// The sort buttons of the lists' pivot menu (ScrollableListMenuWidget); a SortType is a SortingParameter's sortingValue.
/// The first values are those the talisman list gives as numbers.
/// </summary>
public static class PivotBtn
{
    public enum SortType
    {
        Type = 0,
        Level = 1,
        Cost = 2,
        Star = 3,
        Agent = 4,
        Class = 5,
        Name = 6,
        Progress = 7,
    }
}
