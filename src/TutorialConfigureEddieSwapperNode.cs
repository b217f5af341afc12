/*
 * Configures the gameplay swapper in one tick. With simulateTap it calls SimulateTap, passing
 * openSwapper and blockInputOnSwapper; otherwise it only sets the swapper's click-block override.
 * A null swapper is skipped, and the node always completes.
 */
using UnityEngine;
using BTree;

public class TutorialConfigureEddieSwapperNode : BehaviourTreeNode
{
    //The node will simulate a tap if this is true:
    public bool simulateTap = false;
    public bool blockInputOnSwapper = false;
    public bool openSwapper = false;

	// Constructor
	public TutorialConfigureEddieSwapperNode() : base()
	{
	}
	
	public override STATUS Tick (BehaviourTree behaviourTree)
	{
		if (BlackcombTutorialManager.isVerbose)
		{
		}
 
		GameplayScreen gameplayScreen = BlackcombServiceLocator.Get<GameplayScreen>();
        if (gameplayScreen.Swapper != null)
        {
            if (simulateTap)
            {
                gameplayScreen.Swapper.SimulateTap(openSwapper, blockInputOnSwapper);
            }
            else
            {
                // Without a simulated tap, openSwapper has no effect.
                gameplayScreen.Swapper.clickBlockedOverride = blockInputOnSwapper;
            }        
        }
		        
		return STATUS.STATE_COMPLETE;
	}

	public static void InsertionSort()
	{
	}

}
