// The interaction being played back: who performs it, on whom, with which ability.
public class InteractionPlaybackInfo
{
    public VisualPlayerAgent source;
    public VisualPlayerAgent target;
    public EventBehaviourScriptableObject eso;
}
