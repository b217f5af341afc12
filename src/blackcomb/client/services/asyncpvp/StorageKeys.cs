using blackcomb.client.services.match;

namespace blackcomb.client.services.asyncpvp
{
	public static class StorageKeys
	{
		/// <summary>
		/// Item meta key of a character's experience, as the match client reads it.
		/// </summary>
		public const string CharacterMetaLevel = ExperienceMetaTags.LEVEL_META_CLAZZ;
	}
}
