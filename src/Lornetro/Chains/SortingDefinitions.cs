namespace Lornetro.Chains
{
    public class SortingDefinitions
    {
        // By the sorting values the talisman lists give them.
        public enum TalismanSortingTypes
        {
            TYPE_SORT = 0,
            LEVEL_SORT = 1,
            COST_SORT = 2,
            STAR_SORT = 3,
        }
    }
}
