using Lornetro;

/// <summary>
/// The kinds of characters a sacrifice counts apart.
/// </summary>
public static class CharacterType
{
	public const SimAgentTypes EDDIE = SimAgentTypes.Eddie;
}
