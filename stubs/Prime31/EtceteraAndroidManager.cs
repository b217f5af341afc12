// Stand-in for Prime31 Etcetera's Prime31.EtceteraAndroidManager; it holds no state.
namespace Prime31
{
	public static class EtceteraAndroidManager
	{
		public static void ResetStaticVariables()
		{
		}
	}
}
