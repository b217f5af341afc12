/*
 * The light effect's phase, in one static field shared by every instance.
 */
namespace Lornetro
{
	public partial class DirectionalLightFX
	{
		public enum LightState
		{
			Idle,
			Delay,
			Playing,
		}

		private static LightState lightState;
	}
}
