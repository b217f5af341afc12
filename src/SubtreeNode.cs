/*
 * Runs another behaviour tree as a single node. On the first tick it looks the tree up once
 * through BehaviourTreeCollection, by a fixed name or by a name read from the blackboard. It can
 * then link the subtree's blackboard to that of the calling tree. Later ticks run the subtree and
 * return its status, or fail while no subtree is held.
 */
using System;
using BTree;
using UnityEngine;

[Serializable]
public class SubtreeNode: BehaviourTreeNode
{
    public BlackboardKey	bbSubTreeName = new BlackboardKey();
	public String			subTreeName;
	public bool				useBlackBoardValue;
	public bool				loadClone;
	public bool				cascadeContext;
	public bool				mergeBlackboards;
	

    /// <summary>
    /// Set once the lookup has been attempted, even if it found nothing, so an empty name or a
    /// failed lookup makes every later tick fail without retrying.
    /// </summary>
    private bool			isTreeLoaded;
	private BehaviourTree	subtree;
	/// <summary>
	/// True only in copies. It lets a copied node link its cloned subtree, once, to the tree that
	/// ticks the copy.
	/// </summary>
	private bool            isNotCascadedInClone;

	public SubtreeNode()	{	}

	public SubtreeNode(SubtreeNode node)
	{
		bbSubTreeName = new BlackboardKey();
		bbSubTreeName = node.bbSubTreeName.Clone ();

		subTreeName = node.subTreeName;
		loadClone = node.loadClone;
		cascadeContext = node.cascadeContext;
		mergeBlackboards = node.mergeBlackboards;
		useBlackBoardValue = node.useBlackBoardValue;
		isTreeLoaded = node.isTreeLoaded;
        // The copy keeps the loaded state and clones any held subtree, so it does not repeat the
        // lookup.
        isNotCascadedInClone = true;

        if (node.subtree != null)
        {
            subtree = node.subtree.Clone();
        }
	}
	
	public override STATUS Tick(BehaviourTree behaviourTree)
	{
        // When this branch runs, the load branch is skipped for this tick; a copy with no subtree
        // goes straight to the load check.
        if (isNotCascadedInClone && subtree != null && cascadeContext)
        {
            isNotCascadedInClone = false;
            
            if(mergeBlackboards)
            {                
                // Point to parent blackboard
                subtree.Blackboard = behaviourTree.Blackboard;
            }
            else
            {
                // Linking without merging passes the subtree's blackboard first. Merging on load
                // passes the parent's blackboard first and then replaces the subtree's blackboard
                // with the parent's.
                BTree.Blackboard.Cascade(subtree.Blackboard, behaviourTree.Blackboard);                
            }
        }
        else if (!isTreeLoaded)
        {
            isTreeLoaded = true;

            string treeName;
            
            if (useBlackBoardValue)
            {
                treeName = behaviourTree.GetBlackboardValue<string>(bbSubTreeName);
            }else
            {
                treeName = subTreeName;
            }
                
            if (!string.IsNullOrEmpty(treeName))            				
            {                
                subtree = BehaviourTreeCollection.Instance.GetTree(treeName, loadClone);                

                // Cascade
                if (subtree != null && cascadeContext)
                {
                    if (mergeBlackboards)
                    {                        
                        BTree.Blackboard.Cascade(behaviourTree.Blackboard, subtree.Blackboard);

                        // point to parent blackboard
                        subtree.Blackboard = behaviourTree.Blackboard;
                    }
                    else
                    {                       
                        BTree.Blackboard.Cascade(subtree.Blackboard, behaviourTree.Blackboard);
                    }
                }      
            }                            
        }
			
		// tick sub tree
		if (subtree == null)
			return STATUS.STATE_FAILED;

		STATUS st = subtree.Tick();	
		return st;
	}

    public override BehaviourTreeNode Clone()
    {
        return new SubtreeNode(this);
    }
}
