/*
 * Tutorial step that starts a transition to one main screen chosen by screenToGo and completes on
 * the same Tick, without waiting for the transition to finish. World and Quest load a world or
 * location definition by payloadId from the loader's data manager and pass it in the screen
 * payload; the other screens get no payload.
 */
using UnityEngine;
using BTree;
using Lornetro;

public partial class TutorialGoToScreenNode : BehaviourTreeNode
{
    public int payloadId;
	public bool forceWorldMapAnimation = false;

    public TutorialGoToScreenNode()
    {
    }

    public override STATUS Tick(BehaviourTree behaviourTree)
    {
        if (BlackcombTutorialManager.isVerbose)
        {
        }
        SimDataManager dataManager = GameLoader.DataManager;

        switch (screenToGo)
        {
            case ScreenToGo.Home:
                ScreenTransitioner.Instance.TransitionToMainScreen<HomeScreen>(null);
                break;

            case ScreenToGo.World:
                // The as cast yields null when payloadId names an object that is not a world
                // definition.
                SimWorldDefinition world = dataManager.GetTunableObjectOfType(Lornetro.SimDataTypes.World, payloadId) as SimWorldDefinition;
                // forceWorldMapAnimation true gives animate false and forceDisplayDialog true;
                // false gives animate true and forceDisplayDialog false.
                ScreenTransitioner.Instance.TransitionToMainScreen<WorldScreen>(new WorldScreenModelPayload { screenSimDefinition = world, animate = !forceWorldMapAnimation, forceDisplayDialog = forceWorldMapAnimation});
                break;

            case ScreenToGo.Quest:
                SimLocationDefinition location = dataManager.GetTunableObjectOfType(Lornetro.SimDataTypes.Location, payloadId) as SimLocationDefinition;
                ScreenTransitioner.Instance.TransitionToMainScreen<QuestScreen>(new QuestScreenModelPayload { screenSimDefinition = location });
                break;
            case ScreenToGo.Inventory:
                ScreenTransitioner.Instance.TransitionToMainScreen<InventoryScreen>(null);
                break;
            case ScreenToGo.Gacha:
                ScreenTransitioner.Instance.TransitionToMainScreen<GachaScreen>(null);
                break;
        }

        return STATUS.STATE_COMPLETE;
    }

}
