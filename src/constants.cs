using Lornetro;

// Names of damage types, damage sizes and spell actions as the battle playback hands them to the text kickers.
public static class constants
{
	public static class DamageActionType
	{
		public const string Physical = SimEventDamageTypes.Physical;
		public const string Magical = SimEventDamageTypes.Magical;
		public const string True = SimEventDamageTypes.True;
	}

	public static class SpellDamageMagnitudes
	{
		public const string eDmgMag_Small = SimBaseStatUtils.HEALTH__MINOR;
		public const string eDmgMag_MediumS = SimBaseStatUtils.HEALTH__SMALL;
		public const string eDmgMag_Medium = SimBaseStatUtils.HEALTH__MODERATE;
		public const string eDmgMag_MediumL = SimBaseStatUtils.HEALTH__LARGE;
		public const string eDmgMag_Large = SimBaseStatUtils.HEALTH__MASSIVE;
		public const string eDmgMag_Fear = "Fear";
	}

	public static class SpellActionType
	{
		public const string eDrainSoul = "DrainSoul";
	}
}
