/*
 * A behaviour-tree check that completes when the top screen's game object name equals the enum
 * name of screenToCheck. It fails when there is no top screen or the names differ.
 */
using UnityEngine;
using BTree;
using TalviNia.Analytics;
using TalviNia;
using TalviNia.Tags;

public partial class TestInGameScreenNode : BehaviourTreeNode
{
    /// <summary>
    /// Compared by its ToString name, so the screen object must be named exactly like the enum
    /// member.
    /// </summary>
    public GameScreen screenToCheck = GameScreen.HomeScreen;

    public TestInGameScreenNode() : base()
    {
    }

    public TestInGameScreenNode(TestInGameScreenNode node) : base(node)
    {
        // Copying the target screen lets clones check the same screen as the node they came from.
        screenToCheck = node.screenToCheck;
    }

    public override BehaviourTreeNode Clone()
    {
        return new TestInGameScreenNode(this);
    }

    public override STATUS Tick(BTree.BehaviourTree behaviourTree)
    {
        UIScreen currScreen = ScreenManager.Instance.GetTopScreen();
        STATUS returnStatus = STATUS.STATE_FAILED;
        if (currScreen != null && currScreen.name == screenToCheck.ToString())
        {
            returnStatus = STATUS.STATE_COMPLETE;
        }

        return returnStatus;
    }
}
