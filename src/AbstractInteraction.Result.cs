using Lornetro;

public abstract partial class AbstractInteraction
{
    // The result tier the player's input has reached so far.
    public InteractionResultType ScoreTier { get; protected set; }
}
