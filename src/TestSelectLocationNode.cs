/*
 * Touches the first unlocked location, in LocationManager index order, that the policy selects:
 * under FirstNotClear the first not yet cleared, under FirstNotComplete the first not yet
 * complete. Each location's definition is looked up by the map controller's difficulty state and
 * the location's locator number. The node fails when a required service is missing or no location
 * qualifies.
 */
using UnityEngine;
using BTree;
using TalviNia;
using TalviNia.Tags;
using Lornetro;

public partial class TestSelectLocationNode : BehaviourTreeNode
{
    public TestSelectLocationNode() : base()
    {
    }

    public TestSelectLocationNode(TestSelectLocationNode node) : base(node)
    {
        // Clones keep the same selection policy.
        selectLocationPolicy = node.selectLocationPolicy;
    }

    public override BehaviourTreeNode Clone()
    {
        return new TestSelectLocationNode(this);
    }

    public override STATUS Tick(BTree.BehaviourTree behaviourTree)
    {
        // do not run if either of these mandatory autoplay objects are missing.
        if (!BlackcombServiceLocator.IsRegistered<LocationManager>() || !BlackcombServiceLocator.IsRegistered<WorldScreen>())
            return STATUS.STATE_FAILED;

        MapController mapController = BlackcombServiceLocator.Get<MapController>();
        LocationManager locationManager = BlackcombServiceLocator.Get<LocationManager>();
        int locationIndex = 0;
        Location currLoc = locationManager.GetLocation(locationIndex);
        Location targetLoc = null;

        var questClient = BlackcombOnlineManager.Instance.Client.QuestClient;

        // Indexes are walked from 0 until GetLocation returns null or a target is found, so a null
        // entry ends the scan. For example, with location 0 cleared, 1 locked and 2 unlocked but
        // not cleared, FirstNotClear picks 2.
        while (currLoc != null && targetLoc == null)
        {
            SimLocationDefinition locDef = locationManager.GetLocationDefinitionForLocator(mapController.difficultyState.ToString(), currLoc.LocatorNumber);
            // Locked locations and locations without a definition are skipped whatever the policy.
            if (locDef != null && locDef.IsUnlocked(questClient))
            {
                if ((selectLocationPolicy == SelectLevelPolicy.FirstNotClear && !locDef.IsCleared(questClient))
                    || (selectLocationPolicy == SelectLevelPolicy.FirstNotComplete && !locDef.IsComplete(questClient)))
                {
                    targetLoc = currLoc;
                }
            }
            ++locationIndex;
            currLoc = locationManager.GetLocation(locationIndex);
        }

        if (targetLoc == null)
        {
            return STATUS.STATE_FAILED;
        }

        // Sent without DontRequireReceiver, so Unity reports an error if no component handles
        // LocationTouched.
        targetLoc.SendMessage("LocationTouched");

        return STATUS.STATE_COMPLETE;
    }
}
