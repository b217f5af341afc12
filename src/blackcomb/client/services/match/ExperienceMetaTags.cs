namespace blackcomb.client.services.match
{
	/// <summary>
	/// Where an item instance keeps its experience: the meta key the power-up writes, and the value read
	/// when it is missing.
	/// </summary>
	public static class ExperienceMetaTags
	{
		public const string LEVEL_META_CLAZZ = "8156c3bc-6dce-4e6b-9565-4baadfa7a4c4";
		public const string LEVEL_META_KEY = "0";
	}
}
