/// <summary>
/// Plain data holder for a targeting action: the source and target agent ids, the action id and the
/// action type.
/// </summary>
public class GamePlayTargetingActionData
{
	public int agentIdSource;
	public int agentIdTarget;
	public int actionId;
	public Lornetro.SimActionType actionType;
}
