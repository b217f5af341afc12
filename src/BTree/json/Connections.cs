/*
 * Holds the graph's connections for the JSON codec as two int arrays: parents and children.
 */
namespace BTree.json
{
    public class Connections
    {
        public int[] Parents;
        public int[] Children;
    }
}
