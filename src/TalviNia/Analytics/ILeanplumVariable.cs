namespace TalviNia.Analytics
{
	// A variable the game reads from Leanplum (its default until Leanplum says otherwise).
	public interface ILeanplumVariable
	{
		string valueString { get; }
	}
}
