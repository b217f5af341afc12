/*
 * Sends a named message, OnClick by default, to the first collider under the top screen whose game
 * object is called buttonName. It fails when input is disabled or no collider matches.
 */
using UnityEngine;
using BTree;
using TalviNia.Analytics;
using TalviNia;
using TalviNia.Tags;

public class TestPressScreenButtonNode : BehaviourTreeNode
{
    /// <summary>
    /// With the empty default, only an object with an empty name can match.
    /// </summary>
    public string buttonName = string.Empty;
    public string eventToSimulate = "OnClick";

    public TestPressScreenButtonNode() : base()
    {
    }

    public TestPressScreenButtonNode(TestPressScreenButtonNode node) : base(node)
    {
        buttonName = node.buttonName;
        eventToSimulate = node.eventToSimulate;
    }

    public override BehaviourTreeNode Clone()
    {
        return new TestPressScreenButtonNode(this);
    }

    public override STATUS Tick(BTree.BehaviourTree behaviourTree)
    {
        // Respects the same input lock that screens set during purchases and transitions, so it
        // does not press through a waiting state.
        if (!ScreenManager.Instance.InputEnabled)
        {
            return STATUS.STATE_FAILED;
        }

        UIScreen currScreen = ScreenManager.Instance.GetTopScreen();

        Collider[] allColliders = currScreen.GetComponentsInChildren<Collider>();
        Component buttonCollider = null;
        // The loop stops at the first match, so a duplicate name further down the hierarchy is
        // never pressed.
        for (int i = 0; i < allColliders.Length && buttonCollider == null; ++i)
        {
            if (allColliders[i].gameObject.name == buttonName)
            {
                buttonCollider = allColliders[i];
            }
        }

        if (buttonCollider == null)
        {
            return STATUS.STATE_FAILED;
        }

        // Because no receiver is required, the node completes even if nothing handles the message.
        buttonCollider.gameObject.SendMessage(eventToSimulate, SendMessageOptions.DontRequireReceiver);

        return STATUS.STATE_COMPLETE;
    }
}
