namespace TalviNia
{
	public static class ConfigurationConstants
	{
		// The prefab that BlackLoadingAirLocks puts loose sprite textures on, and the airlock it is loaded into.
		public const string SPRITE_PREFAB_PATH = "Prefabs/SpritePrefab";
		public const string SPRITE_PREFAB_AIRLOCK = "SpritePrefab";

		// The quality level (a name of QualitySettings.names) at or below which DisableOnMinQuality hides its object.
		public const string HIGH_QUALITY = DeviceQualityManager.QUALITY_HIGH;
	}
}
