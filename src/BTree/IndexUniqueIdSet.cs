namespace BTree
{
    /// <summary>
    /// An IUniqueIdSet that assigns an increasing id starting at 0 for each new AI.
    /// </summary>
    public class IndexUniqueIdSet : IUniqueIdSet
    {
        private int _index = 0;

        public void Reset()
        {
            _index = 0;
        }

        public int Next()
        {
            int nextId = _index;
            _index++;
            return nextId;
        }

        public void Notify(int uniqueId)
        {
            _index = uniqueId + 1;
        }
    }
}
