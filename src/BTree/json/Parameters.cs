/*
 * Blackboard parameters as string arrays of keys, type names and values.
 */
namespace BTree.json
{
    public class Parameters
    {
        public string[] Keys;
        public string[] TypeNames;
        public string[] Values;
    }
}
