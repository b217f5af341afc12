namespace Lornetro
{
	/// <summary>
	/// Ability level set ids with a meaning of their own.
	/// </summary>
	public enum SimAbilityLevelSet
	{
		UNSPECIFIED = 0,
	}
}
