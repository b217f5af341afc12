/// <summary>
/// Finds the behaviour tree that drives a game object (a tutorial's, an agent's ...).
/// </summary>
public abstract class BehaviourTreeFinder
{
    public abstract BTree.BehaviourTree FindTree(UnityEngine.GameObject gameObject);
}
