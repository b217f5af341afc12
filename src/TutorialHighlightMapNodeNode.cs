/*
 * Tutorial step that highlights the map location at locationIndex through the tutorial manager, or
 * removes its highlight when hide is set. Until the LocationManager is registered and returns a
 * location for that index, the node runs, fails or quietly completes according to its two flags.
 */
using UnityEngine;
using BTree;

public class TutorialHighlightMapNodeNode : BehaviourTreeNode
{
    public int locationIndex;
    public bool m_WaitUntilNotFound = true;
    public bool m_FailOnNotFound;
    public bool hide;

    public TutorialHighlightMapNodeNode()
    {
        // Location lookup starts at index 1 unless the tree sets another value.
        locationIndex = 1;
    }

    public override STATUS Tick(BehaviourTree behaviourTree)
    {
        if (BlackcombTutorialManager.isVerbose)
        {
        }

        if (!BlackcombServiceLocator.IsRegistered<LocationManager>())
        {
            // Waiting wins when both flags are set; with neither set, the node completes without
            // highlighting anything.
            if (m_WaitUntilNotFound)
            {
                return STATUS.STATE_RUNNING;
            }

            if (m_FailOnNotFound)
            {
                return STATUS.STATE_FAILED;
            }

            return STATUS.STATE_COMPLETE;
        }

        var locationManager = BlackcombServiceLocator.Get<LocationManager>();
        var location = locationManager.GetLocation(locationIndex);

        if (location == null)
        {
            if (m_WaitUntilNotFound)
            {
                return STATUS.STATE_RUNNING;
            }

            if (m_FailOnNotFound)
            {
                return STATUS.STATE_FAILED;
            }

            return STATUS.STATE_COMPLETE;
        }
        var tutorialManager = BlackcombServiceLocator.Get<BlackcombTutorialManager>();
        tutorialManager.HighlighObject(location.gameObject, !hide, 0, 5, 20, false, false);
        return STATUS.STATE_COMPLETE;
    }
}
