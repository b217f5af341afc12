/*
 * Touches the first unlocked quest list element on the quest screen that the policy selects: under
 * FirstNotClear the first not yet cleared, under FirstNotComplete the first not yet complete.
 * Elements are scanned in the order the hierarchy returns them. The node fails when none
 * qualifies.
 */
using UnityEngine;
using BTree;
using TalviNia.Analytics;
using TalviNia;
using TalviNia.Tags;
using Lornetro;

public partial class TestSelectQuestNode : BehaviourTreeNode
{
    /// <summary>
    /// Message name sent to the chosen element, and copied into clones.
    /// </summary>
    public string questTouchEvent = "QuestTouched";

    public TestSelectQuestNode() : base()
    {
    }

    public TestSelectQuestNode(TestSelectQuestNode node) : base(node)
    {
        selectQuestPolicy = node.selectQuestPolicy;
        questTouchEvent = node.questTouchEvent;
    }

    public override BehaviourTreeNode Clone()
    {
        return new TestSelectQuestNode(this);
    }

    public override STATUS Tick(BTree.BehaviourTree behaviourTree)
    {
        QuestScreen gameScreen = BlackcombServiceLocator.Get<QuestScreen>();

        var questClient = BlackcombOnlineManager.Instance.Client.QuestClient;
        QuestListElement[] allElements = gameScreen.GetComponentsInChildren<QuestListElement>();
        int targetIndex = 0;
        // An empty list yields null here, so the loop is skipped and the node fails.
        QuestListElement currElement = allElements.Length > 0 ? allElements[targetIndex] : null;
        QuestListElement targetElement = null;
        while (currElement != null && targetElement == null)
        {
            // Elements whose Data is not a SimEventBaseDefinition are skipped.
            SimEventBaseDefinition evtDef = currElement.Data as SimEventBaseDefinition;
            if (evtDef != null && evtDef.IsUnlocked(questClient))
            {
                if ((selectQuestPolicy == SelectLevelPolicy.FirstNotClear && !evtDef.IsCleared(questClient))
                    || (selectQuestPolicy == SelectLevelPolicy.FirstNotComplete && !evtDef.IsComplete(questClient)))
                {
                    targetElement = currElement;
                }
            }
            ++targetIndex;
            // Past the last element this yields null, which ends the loop.
            currElement = allElements.Length > targetIndex ? allElements[targetIndex] : null;
        }

        if (targetElement == null)
        {
            return STATUS.STATE_FAILED;
        }

        // Sent without DontRequireReceiver, so Unity reports an error if the element has no
        // handler for the event.
        targetElement.SendMessage(questTouchEvent);

        return STATUS.STATE_COMPLETE;
    }
}
