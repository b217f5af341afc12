/*
 * A behaviour tree node that picks a world on the home screen's current space map and sends it
 * "OnSelected". It scans worlds in list order and takes the first one that is unlocked for the
 * quest client and, depending on selectWorldPolicy, not yet cleared or not yet complete. Tick
 * fails if no world qualifies.
 */
using BTree;
using Game.UI;

public partial class TestSelectWorldNode : BehaviourTreeNode
{
    public TestSelectWorldNode()
    {
    }

    public TestSelectWorldNode(TestSelectWorldNode node)
    {
        selectWorldPolicy   = node.selectWorldPolicy;
    }

    public override BehaviourTreeNode Clone()
    {
        return new TestSelectWorldNode(this);
    }

    public override STATUS Tick(BTree.BehaviourTree behaviourTree)
    {
        HomeScreen homeScreen   = BlackcombServiceLocator.Get<HomeScreen>();
        SpaceMap spaceMap       = homeScreen.SpaceMapManager.GetCorrectSpaceMap();

        World worldToSelect     = null;
        Lornetro.IBlackcombQuest questClient   = BlackcombOnlineManager.Instance.Client.QuestClient;
        for (int i = 0; i < spaceMap.SpaceMapWorlds.Count && worldToSelect == null; i++)
        {
            World world     = spaceMap.SpaceMapWorlds[i];
            Lornetro.SimWorldDefinition worldDef   = world.world;
            if (worldDef != null && worldDef.IsUnlocked(questClient))
            {
                // A policy other than these two matches no world, so Tick returns STATE_FAILED.
                if ((selectWorldPolicy == SelectLevelPolicy.FirstNotCleared && !worldDef.IsCleared(questClient))
                    || (selectWorldPolicy == SelectLevelPolicy.FirstNotComplete && !worldDef.IsComplete(questClient)))
                {
                    worldToSelect    = world;
                }
            }
        }

        if (worldToSelect == null)
        {
            return STATUS.STATE_FAILED;
        }

        // Called without options, SendMessage requires a receiver, so Unity logs an error if no
        // component handles "OnSelected".
        worldToSelect.SendMessage("OnSelected");

        return STATUS.STATE_COMPLETE;
    }
}
