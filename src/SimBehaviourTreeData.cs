using System.Collections.Generic;
using BTree;
using Lornetro;

/// <summary>
/// The AI behaviour trees named in the sim data: trees whose graph is in the data are decoded from
/// it, the others are loaded from the folder under the given path.
/// </summary>
public class SimBehaviourTreeData
{
    private readonly string folder;

    public BehaviourTreeCollection BtreeCollection { get; private set; }

    public bool IsLoaded { get; private set; }

    public SimBehaviourTreeData(BehaviourTreeLoader loader, string folder)
    {
        this.folder = folder ?? string.Empty;
        BtreeCollection = new BehaviourTreeCollection(loader);
    }

    public void LoadAll(SimDataManager dataManager)
    {
        List<string> paths = new List<string>();
        foreach (KeyValuePair<int, SimTunableObject> pair in dataManager.GetAllTunableObjectsOfType(SimDataTypes.BehaviourTree))
        {
            SimBehaviourTreeDefinition definition = pair.Value as SimBehaviourTreeDefinition;
            if (definition == null || string.IsNullOrEmpty(definition.name))
            {
                continue;
            }
            BehaviourTree tree = string.IsNullOrEmpty(definition.treeData) ? null : BehaviourTreeLoader.Decode(definition.treeData);
            if (tree != null)
            {
                BtreeCollection.AddTree(definition.name, tree);
            }
            else
            {
                paths.Add(folder + definition.name);
            }
        }
        BtreeCollection.LoadTrees(paths.ToArray(), true, success => IsLoaded = true);
    }
}
