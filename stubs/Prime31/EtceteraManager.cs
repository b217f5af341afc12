// Stand-in for Prime31 Etcetera's Prime31.EtceteraManager; it holds no state.
namespace Prime31
{
	public static class EtceteraManager
	{
		public static void ResetStaticVariables()
		{
		}
	}
}
