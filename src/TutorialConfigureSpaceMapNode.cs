/*
 * Waits across ticks until the HomeScreen is registered, initialized and has its space map ready;
 * it fails only if the registered screen is null. With hightlightWorld it also waits for the
 * current space map's worlds to load. It then rotates to and highlights the first world whose id
 * equals worldIdToFocus. If no world matches, it still completes.
 */
using UnityEngine;
using BTree;

public class TutorialConfigureSpaceMapNode : BehaviourTreeNode
{
	public int worldIdToFocus = 0;
	public bool hightlightWorld = true;

	public bool showBottomBar = true;
	public bool showCurrencyBar = true;
	public bool showProfileBar = true;

	// Constructor
	public TutorialConfigureSpaceMapNode() : base()
	{
	}

	public override STATUS Tick (BehaviourTree behaviourTree)
	{
		if (BlackcombTutorialManager.isVerbose) {
		}

        if (!BlackcombServiceLocator.IsRegistered<HomeScreen>())
        {
            return STATUS.STATE_RUNNING; //Wait until HomeScreen is instantiated
        }

        HomeScreen screen = BlackcombServiceLocator.Get<HomeScreen>();
		if (screen == null)
		{
			return STATUS.STATE_FAILED;
		}

        if (screen.state != BlackcombScreen.State.Initialized)
        {
            return STATUS.STATE_RUNNING; //Wait until HomeScreen is fully initialized
        }

        if (!screen.IsSpaceMapInitialized)
        {
            return STATUS.STATE_RUNNING; //Wait until SpaceMap is fully initialized
        }

        if (hightlightWorld)
        {
            SpaceMap spaceMap = screen.SpaceMapManager.GetCorrectSpaceMap();
            // The loop returns on its first pass, so it acts as an if: each tick that finds the
            // worlds unloaded returns running and retries on the next tick.
            while (!spaceMap.WorldsAreLoaded)
            {
                return STATUS.STATE_RUNNING; //Wait until WorldsAreLoaded
            }


            for (int i = 0; i < spaceMap.SpaceMapWorlds.Count; ++i)
            {
                if (spaceMap.SpaceMapWorlds[i].world.id == worldIdToFocus)
		        {
                    // Rotation uses the world's own index field, not the loop position i.
                    spaceMap.RotateToIndex(spaceMap.SpaceMapWorlds[i].index);

			        BlackcombServiceLocator.Get<BlackcombTutorialManager>().HighlighObject(spaceMap.SpaceMapWorlds[i].gameObject, true, 0, 0, 0, true, true, true);
			        break;
		        }
            }
        }

        return STATUS.STATE_COMPLETE;
	}
}
