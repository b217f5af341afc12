/*
 * Switches the inventory screen's character panel to the tab given by setState by calling the
 * panel's matching click handler, then completes. The constructor defaults setState to STATS. The
 * node fails when there is no InventoryScreen or the screen returns no panel. A state with no case
 * leaves the panel untouched but still completes.
 */
using UnityEngine;
using BTree;

public partial class TutorialConfigureInventoryScreenNode : BehaviourTreeNode
{
	// Constructor
	public TutorialConfigureInventoryScreenNode() : base()
	{
		this.setState = InventoryCharacterPanel.State.STATS;
	}

	public override STATUS Tick (BehaviourTree behaviourTree)
	{
		if (BlackcombTutorialManager.isVerbose) {
		}

		InventoryCharacterPanel panel = null;
        InventoryScreen screen = ServiceLocator.Get<InventoryScreen>();
        if(screen != null)
        {
            panel = screen.GetInventoryCharacterPanel();
        }

		if (panel == null)
		{
			return STATUS.STATE_FAILED;
		}

		switch (this.setState)
		{
			case InventoryCharacterPanel.State.STATS:
			{
				panel.OnClickStats();
				break;
			}
			case InventoryCharacterPanel.State.SKILLS:
			{
				panel.OnClickSkills();
				break;
			}
			case InventoryCharacterPanel.State.TALISMAN:
			{
				panel.OnClickTalisman();
				break;
			}
			case InventoryCharacterPanel.State.COSTUMES:
			{
				panel.OnClickCostumes();
				break;
			}
		}
		
		return STATUS.STATE_COMPLETE;
	}
}
