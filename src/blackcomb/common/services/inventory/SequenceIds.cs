/*
 * Sequence ids per resource, numerically matching the first four DefaultResourceSequence values.
 */
namespace blackcomb.common.services.inventory
{
	public static class SequenceIds
	{
		public const long STAMINA = 1L;
		public const long STAMINA_GENERATOR = 1L; //same as stamina
		public const long GOLD = 2L;
		public const long PREMIUM = 3L;
		public const long SOCIAL_POINTS = 4L;
	}
}
