/*
 * Runs another named behaviour tree as a child of this node. On the first tick it takes the tree
 * name either from subTreeName or from the parent's blackboard. It fetches that tree from the sim
 * manager's collection and wraps it in a BlackBehaviourTree. After that, each tick returns the
 * child tree's status. When cascadeContext is set, the child's blackboard is cascaded onto the
 * parent's. Cloning copies an already loaded child and flags the clone so its cascade runs on the
 * clone's own first tick.
 */
using BTree;
using Lornetro;
using online.common.services.photon;

public class BlackSubtreeNode : BehaviourTreeNode
{
	public string subTreeName;
	public BlackboardKey bbSubTreeName = new BlackboardKey(AuthenticatePhotonClientResponse.StopAllConnections("⚒⚔⚃⚕⚓⚄⚄⚞⚏⚀⚌⚄", 9921));
	public bool useBlackBoardValue;
	public bool loadClone;
	public bool cascadeContext;

	private bool isTreeLoaded;
	private Lornetro.BlackBehaviourTree subtree;
	private bool isNotCascadedInClone;

	public BlackSubtreeNode()
	{
	}
	
	public BlackSubtreeNode( BlackSubtreeNode node )
	{
		bbSubTreeName = new BlackboardKey(AuthenticatePhotonClientResponse.StopAllConnections("▐▖▁▗░▆▆▜▍▂▎▆", 9667));
		bbSubTreeName = node.bbSubTreeName.Clone();
		subTreeName = node.subTreeName;
		loadClone = node.loadClone;
		cascadeContext = node.cascadeContext;
		useBlackBoardValue = node.useBlackBoardValue;
		isTreeLoaded = node.isTreeLoaded;
		// Only copies start with this flag set. The original node cascades in the load path below
		// instead.
		isNotCascadedInClone = true;
		if ( node.subtree != null )
		{
			subtree = node.subtree.Clone() as Lornetro.BlackBehaviourTree;
		}
	}
	
	public override STATUS Tick(BehaviourTree behaviourTree)
	{
		// This runs at most once per clone, and only when the source node had already loaded its
		// subtree. The reason is that the cloned subtree's blackboard has not yet been linked to
		// the new parent tree.
		if ( isNotCascadedInClone && subtree != null && cascadeContext )
		{
			// If we have loaded behaviour tree from cache, it has not yet had the blackboard cascaded
			// so only do it after the clone is created
			isNotCascadedInClone = false;
			Blackboard.Cascade( subtree.Blackboard, behaviourTree.Blackboard );
		}
		if ( !isTreeLoaded )
		{
			// The flag is set before the lookup, so an empty or null name is never retried. The
			// node then fails on every tick.
			isTreeLoaded = true;
			string treename;

			if ( useBlackBoardValue )
			{
				treename = behaviourTree.GetBlackboardValue<string>(bbSubTreeName);
			}
			else
			{
				treename = subTreeName;
			}
			
			if (!string.IsNullOrEmpty(treename))
			{
				// The cast throws InvalidCastException unless the running tree is a
				// BlackBehaviourTree.
				BlackSimManager simManager = ((BlackBehaviourTree)behaviourTree).simManager;
				var tree = simManager.BTreeCollection.GetTree( treename, loadClone );
				subtree = new Lornetro.BlackBehaviourTree( simManager, tree );
				if ( subtree != null && cascadeContext )
				{
					Blackboard.Cascade( subtree.Blackboard, behaviourTree.Blackboard );
				}
			}
		}
		
		// This is reached when no tree name was resolved.
		if ( subtree == null )
		{
			return STATUS.STATE_FAILED;
		}
		
		STATUS status = subtree.Tick();
		return status;
	}
	
	public override BehaviourTreeNode Clone()
	{
		return new BlackSubtreeNode( this );
	}

}
