public partial class TutorialSpawnVFXPrefabNode
{
	private const string FX_RESOURCE_FOLDER = "FX/Tutorial/";

	/// <summary>
	/// Effects spawn at the agent's root joint unless another joint is set.
	/// </summary>
	public AgentJoint spawnAtAgentJoint = AgentJoint.ROOT;
}
