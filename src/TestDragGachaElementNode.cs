/*
 * Simulates dragging the centered gacha element onto the gacha screen's drop container, spread
 * over several ticks. The first tick picks the element the center-on-child component has centered,
 * shows its drag boundaries and starts a pinch. Later ticks send TestDrag with the offset to the
 * container until that offset is small; then the node marks the container hovered and sends a
 * press followed by a release. gachaTaken carries the element between ticks and is cleared on
 * completion or when the gacha screen leaves the top.
 */
using UnityEngine;
using BTree;
using TalviNia.Analytics;
using TalviNia;
using TalviNia.Tags;

public class TestDragGachaElementNode : BehaviourTreeNode
{
    /// <summary>
    /// The element being dragged, kept across ticks. While it is null, the next tick starts a new
    /// drag.
    /// </summary>
    private GameObject gachaTaken;

    public TestDragGachaElementNode() : base()
    {
    }

    public TestDragGachaElementNode(TestDragGachaElementNode node) : base(node)
    {
    }

    public override BehaviourTreeNode Clone()
    {
        return new TestDragGachaElementNode(this);
    }

    public override STATUS Tick(BTree.BehaviourTree behaviourTree)
    {
        GachaScreen gScreen = ScreenManager.Instance.GetTopScreen() as GachaScreen;
        if (gScreen == null)
        {
            gachaTaken = null;
            return STATUS.STATE_FAILED;
        }

        // Runs on every tick but sends OnActivate only while the toggle is off.
        SetUseAllToggle(gScreen);

        if (gachaTaken == null)
        {
            UICenterOnChild center = gScreen.GetComponentInChildren<UICenterOnChild>();
            GachaListElement[] allElements = gScreen.GetComponentsInChildren<GachaListElement>();
            Component activeElement = null;
            // The loop does not break, so if several elements matched the centered object, the
            // last one would win.
            for (int i = 0; i < allElements.Length; ++i)
            {
                if (allElements[i].gameObject == center.centeredObject)
                {
                    activeElement = allElements[i];
                }
            }

            if (activeElement == null)
            {
                return STATUS.STATE_FAILED;
            }

            gachaTaken = activeElement.gameObject;
            gachaTaken.SendMessage("ShowAllDragBoundaries", SendMessageOptions.DontRequireReceiver);
            gachaTaken.SendMessage("StartPinch", SendMessageOptions.DontRequireReceiver);
            return STATUS.STATE_RUNNING;
        }

        // Taking the difference as a Vector2 drops the z component, so depth differences never
        // block completion.
        Vector2 dropShadowFromCenter = gScreen.DropContainer.transform.position - gachaTaken.transform.position;
        // A squared distance of at most 0.01 means within 0.1 units. For example, an offset of
        // (0.06, 0.08) gives exactly 0.01 and completes.
        bool completedDrag = dropShadowFromCenter.sqrMagnitude <= .01f;
        if (!completedDrag)
        {            
            gachaTaken.SendMessage("TestDrag", dropShadowFromCenter, SendMessageOptions.DontRequireReceiver);
            return STATUS.STATE_RUNNING;
        }

        // make sure game objects which are normally behind the inventory panel remain hovered until the drag is complete.
        UICamera.hoveredObject = gScreen.DropContainer.gameObject;

        // A press followed by a release stands in for finishing the drag on the hovered container.
        gachaTaken.SendMessage("OnPress", true, SendMessageOptions.DontRequireReceiver);
        gachaTaken.SendMessage("OnPress", false, SendMessageOptions.DontRequireReceiver);
        gachaTaken = null;
        return STATUS.STATE_COMPLETE;

    }

    private void SetUseAllToggle(GachaScreen gScreen)
    {
        UIToggle toggle = gScreen.GetComponentInChildren<UIToggle>();
        if (!toggle.value)
        {
            toggle.gameObject.SendMessage("OnActivate", SendMessageOptions.DontRequireReceiver);
        }
    }
}
