/*
 * One serialized node: its id, its type name, and its field names and values as strings.
 */
namespace BTree.json
{
    public class Node
    {
        public int Id;
        public string TypeName;
        public string[] FieldNames;
        public string[] FieldValues;
    }
}
