// Class: AnalyticsConstants
//
// Names the game reads from the analytics service and the device: the remote
// variables of maintenance mode, and the Android class and field of the SDK level.
//
public static class AnalyticsConstants
{
	public const string MAINTENANCE_MODE_KEY = "maintenance_mode";
	public const string MAINTENANCE_MODE_END_TIME_KEY = "maintenance_mode_end_time";

	public const string ANDROID_JAVA_CONSTANT = "android.os.Build$VERSION";
	public const string ANDROID_SDK_VERSION = "SDK_INT";
}
