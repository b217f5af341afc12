/*
 * Manages a list of quest and story rows: it routes entering a row to the quest screen, expands
 * rows on click, and scrolls to and opens a chosen quest. The target is either the best new or
 * non-perfect quest or a row looked up by id. A coroutine then shifts the scroll view so the
 * expanded row fits. Once the mandatory tutorials are done, it waits a frame and clicks the row if
 * the quest is active.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class QuestItemsScrollableList : ScrollableList
{
    private QuestListElement expandedElement;

    [SerializeField]
    private UICenterOnChild centerOnChild;

    private QuestScreen questScreen;

    private QuestScreen QuestScreen
    {
        get
        {
            // Resolved lazily from the service locator on first use, then cached.
            if (questScreen == null)
            {
                questScreen = BlackcombServiceLocator.Get<QuestScreen>();
            }

            return questScreen;
        }
    }

    public void OnEnterElement(QuestListElement listElement)
    {
        Lornetro.SimQuestDefinition quest = listElement.Data as Lornetro.SimQuestDefinition;

        // Row data may be a quest or a story; anything else is ignored.
        if (quest != null)
        {
            QuestScreen.OnEnterQuest(quest);
        }
        else
        {
            Lornetro.SimStoryDefinition story = listElement.Data as Lornetro.SimStoryDefinition;

            if (story != null)
            {
                QuestScreen.OnEnterStory(story);
            }
        }
    }

    public QuestListElement GetQuestElement(int questId)
    {
        // Every visible element is cast to QuestListElement. The first one whose definition id
        // matches is returned, otherwise null.
        foreach (QuestListElement EventElement in sclElements)
        {
            Lornetro.SimEventBaseDefinition baseEvent = EventElement.Data as Lornetro.SimEventBaseDefinition;

            if (baseEvent.id == questId)
            {
                return EventElement;
            }
        }

        return null;
    }

    public void OnClickElement(QuestListElement listElement)
    {
        // Clicking another row collapses the previously expanded one. Clicking the expanded row
        // itself collapses it in the branch below and clears the reference.
        if (expandedElement != null && listElement != expandedElement)
        {
            expandedElement.Collapse();
        }

        if (listElement.WidgetInternalState == QuestListElement.State.NORMAL)
        {
            listElement.Expand();
            expandedElement = listElement;
        }
        else if (listElement.WidgetInternalState == QuestListElement.State.EXTENDED)
        {
            expandedElement = null;
            listElement.Collapse();
        }
    }

    private QuestListElement FindActiveQuest()
    {
        QuestListElement activeQuest = null;

        // A new quest wins at once; otherwise the first non-perfect quest seen is kept. For
        // example, rows that are non-perfect, normal and new return the new one.
        if (sclElements.Count > 0)
        {
            LinkedListNode<ScrollableListElement> pElement = sclElements.First;

            do
            {
                QuestListElement quest = pElement.Value as QuestListElement;

                if (quest)
                {
                    if (quest.IsNewQuest())
                    {
                        activeQuest = quest;

                        break;
                    }
                    else if (activeQuest == null && quest.IsNonPerfectQeust())
                    {
                        activeQuest = quest;
                    }
                }

                pElement = pElement.Next;

            } while (pElement != null);
        }

        return activeQuest;
    }

    /// <summary>
    /// Extra horizontal offset subtracted when shifting the scroll view.
    /// </summary>
    private const int RightPadding = 115;

    public void ScrollToActiveQuest()
    {
        QuestListElement activeQuest = FindActiveQuest();

        if (activeQuest)
        {
            StartCoroutine(ScrollToActiveQuestCoroutine(activeQuest));
        }
    }

    public void ScrollToActiveQuest(int questId)
    {
        QuestListElement activeQuest = GetQuestElement(questId);

        if (activeQuest)
        {
            StartCoroutine(ScrollToActiveQuestCoroutine(activeQuest));
        }
    }

    private IEnumerator ScrollToActiveQuestCoroutine(QuestListElement activeQuest)
    {
        // Center current extended element if not fully visible into ScrollView
        float rootHalfWidth = UIRoot.list.First().manualWidth / 2;

        // The row's x plus half its extended width; for example, x 600 and width 200 give 700.
        float posX = activeQuest.transform.localPosition.x + activeQuest.WidgetXExtendedSize / 2f;

        if (posX > rootHalfWidth)
        {
            // With a root width of 1280, half is 640, so a posX of 700 gives 640 - 700 - 115 =
            // -175.
            float dragFactor = rootHalfWidth - posX - RightPadding; // compensate drag effect

            scrollView.gameObject.transform.localPosition = new Vector3(dragFactor, 0);
        }

        // Do not open the quest until the mandatory tutorials are finished
        if (BlackcombServiceLocator.IsRegistered<BlackcombTutorialManager>() && BlackcombServiceLocator.Get<BlackcombTutorialManager>().AreMandatoryTutorialsCompleted())
        {
            // Waits one frame after moving the view before opening the quest.
            yield return null;

            Lornetro.SimQuestDefinition quest = activeQuest.Data as Lornetro.SimQuestDefinition;

            // Only quests the client reports as active are opened. A story row is never opened,
            // because the cast yields null.
            if (quest != null && BlackcombOnlineManager.Instance.Client.QuestClient.IsQuestActive(quest))
            {
                activeQuest.OnClick(true);
            }

            yield break;
        }
    }
}
