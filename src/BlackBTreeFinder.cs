/// <summary>
/// Finds a game object's behaviour tree by looking for a VisualPlayerAgent in its children, then in
/// its parents, and returning the tree held by that agent's sim object's btreeOperator, or null
/// when any link is missing.
/// </summary>
public class BlackBTreeFinder : BehaviourTreeFinder
{
    public override BTree.BehaviourTree FindTree(UnityEngine.GameObject gameObject)
    {
        VisualPlayerAgent playerAgent = gameObject.GetComponentInChildren<VisualPlayerAgent>();

		if (playerAgent == null)
        {    playerAgent = gameObject.GetComponentInParents<VisualPlayerAgent>();

            if (playerAgent == null)
				return null;
        }
		Lornetro.SimPlayerAgent simAgent = playerAgent.simObject;
        if (simAgent == null || simAgent.btreeOperator == null)
			return null;

        if (simAgent.btreeOperator == null)
            return null;
        return simAgent.btreeOperator.BehaviourTree;
    }
}
