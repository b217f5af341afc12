/// <summary>
/// The keys of the player's data versions (see IDataVersionProvider.GetVersionForData).
/// </summary>
public static class VersionType
{
	public const string DataVersionConfiguration = "fabf99cf-1194-440e-b817-a40109229510";
}
