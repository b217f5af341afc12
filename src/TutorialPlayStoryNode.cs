/*
 * Looks up the story definition for storyId and moves the main screen to StoryScreen with it as
 * payload. The node completes on the same tick and does not wait for the transition; a failed `as`
 * cast passes a null definition on.
 */
using BTree;
using Lornetro;


public class TutorialPlayStoryNode : BehaviourTreeNode
{
	public int storyId;
	
	public override STATUS Tick (BehaviourTree behaviourTree)
	{
		if (BlackcombTutorialManager.isVerbose)
		{
			Logger.DebugFormat("TutorialPlayStoryNode: {0}", storyId);
		}
		
		SimDataManager dataManager = GameLoader.DataManager;
		SimStoryDefinition story = dataManager.GetTunableObjectOfType(SimDataTypes.StoryQuest, storyId) as SimStoryDefinition;

		Singleton<ScreenTransitioner>.Instance.TransitionToMainScreen<StoryScreen>(new StoryScreenModelPayload()
		{
			screenSimDefinition = story
		});

		return STATUS.STATE_COMPLETE;
	}
}
