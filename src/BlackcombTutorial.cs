/*
 * Loads a tutorial's behaviour tree and any subtrees it references, and sets up a quest-based
 * trigger from the tutorial definition. Init builds the trigger. LoadBehaviourTree loads the main
 * tree asynchronously and takes it from the collection. It then walks the tree breadth-first to
 * gather subtree names and loads those under prefixed paths. OnTreesLoaded sets the mounted and
 * loaded flags only once the main load, and any subtree load, reports success. On completion the
 * prefixed subtree names are unloaded from the shared collection.
 */
using System.Collections.Generic;
using System.Linq;
using Lornetro;
using BTree;

public class BlackcombTutorial : Tutorial
{
    public const string CAMERA_UI_TAG = "TutorialCamera";
    public const string CAMERA_BATTLE_TAG = "TutorialCamera";
    public const string TAG_TO_HIDE = "TutorialCamera";

    public BehaviourTreeCollection  behaviourCollection;
    public string                   BtreeDataPath   { get; set; }

    public SimTutorialDefinition Data
    {
        get { return base.Data as SimTutorialDefinition; }
    }

    public override void Init()
    {
        BlackcombTutorialTrigger trigger    = new BlackcombTutorialTrigger();
        InitTrigger(trigger);

        int questId;
        // A questId that does not parse as an integer leaves the trigger with no quest, e.g. "12"
        // gives 12 while "abc" gives null.
        if (int.TryParse(Data.questId, out questId))
        {
            trigger.questId    = questId;
        }
        else
        {
            trigger.questId    = null;
        }

        trigger.requireCompletionId = Data.requireCompletionId;
    }

    protected override void LoadBehaviourTree()
    {
        // Reset first, so IsTreeLoaded reads false for the whole asynchronous load, and it stays
        // false if any load reports failure.
        IsTreeLoaded    = false;
        behaviourCollection.LoadTrees(new[] { BtreeDataPath + Data.behaviourName }, true, (success) =>
        {
            if (!success)
            {
                return;
            }

            // The main tree is fetched and then removed from the collection by name; ClearData
            // later unloads only the prefixed subtree names.
            BTree.BehaviourTree tree           = behaviourCollection.GetTree(Data.behaviourName, false);
            behaviourCollection.UnloadTree(Data.behaviourName);

            subtreeNames                       = new List<string>();
            // Every SubtreeNode found adds its name, so a subtree referenced by several nodes is
            // listed once per node.
            BehaviourTreeGraph.WalkBreadth(tree.Root, node =>
            {
                var subTreeNode = node as SubtreeNode;
                if (subTreeNode != null)
                {
                    subtreeNames.Add(subTreeNode.subTreeName);
                }
            }, null);

            SetBehaviourTree(tree);

            // Duplicates count once here, e.g. [A, B, A] gives 2, yet all three entries are still
            // prefixed and passed to LoadTrees.
            treesToLoadCount   = subtreeNames.Distinct().Count();
            if (treesToLoadCount > 0)
            {
                for (int i = 0; i < subtreeNames.Count; i++)
                {
                    // The list is rewritten in place, so the same prefixed strings serve both for
                    // loading now and for unloading in ClearData.
                    subtreeNames[i] = BtreeDataPath + subtreeNames[i];
                }

                // If the subtree load fails, OnTreesLoaded is never called and the tutorial stays
                // unmounted.
                behaviourCollection.LoadTrees(subtreeNames.ToArray(), true, (subtreesSuccess) =>
                {
                    if (subtreesSuccess)
                    {
                        OnTreesLoaded();
                    }
                });
            }
            else
            {
                OnTreesLoaded();
            }
        });
    }

    private void OnTreesLoaded()
    {
        IsMounted       = true;
        IsTreeLoaded    = true;
    }

    protected override void OnComplete(bool success)
    {
        base.OnComplete(success);
        ClearData(); 
    }

    public void ClearData()
    {
        foreach (string name in subtreeNames)
        {
            behaviourCollection.UnloadTree(name);
        }
    }

    private int treesToLoadCount;
    private List<string> subtreeNames;
}
