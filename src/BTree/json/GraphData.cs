namespace BTree.json
{
    /// <summary>
    /// A behaviour tree graph as the JSON codec writes it: blackboard parameters, nodes, connections and editor meta data.
    /// </summary>
    public class GraphData
    {
        public int RootId = -1;
        public Parameters Parameters;
        public Node[] Nodes;
        public Connections Connections;
        public NodeMetas Meta;
    }
}
