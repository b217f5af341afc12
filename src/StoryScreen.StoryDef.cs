using Lornetro;

public partial class StoryScreen
{
    // The story this screen plays: the one its payload names.
    private SimStoryDefinition storyDef
    {
        get
        {
            ScreenModelPayload payload = Singleton<ScreenTransitioner>.Instance.GetScreenModelPayload();
            return payload != null ? payload.screenSimDefinition as SimStoryDefinition : null;
        }
    }
}
