public class TutorialBTreeFinder : BehaviourTreeFinder
{
    public override BTree.BehaviourTree FindTree(UnityEngine.GameObject gameObject)
    {
        BlackcombTutorialManager tutorialManager = BlackcombServiceLocator.Get<BlackcombTutorialManager>();

        if (tutorialManager == null || tutorialManager.ActiveTutorial == null)
        {
            return null;
        }
        return tutorialManager.ActiveTutorial.BehaviourTree;
    }
}
