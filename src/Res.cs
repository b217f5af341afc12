// Class: Res
//
// Names the landing screen uses: app states, player prefs keys, popup texts, loc key prefixes and scenes.
//
public static class Res
{
	public static class Strings
	{
		public static class AppState
		{
			public const string Login = "Login";
			public const string Loading = "Loading";
		}

		public static class PlayerPrefs
		{
			public static class Languages
			{
				public const string LANGUAGE_CODE = "LANGUAGE_CODE";
			}
		}

		public static class GenericPopups
		{
			public const string QUIT_TITLE = "ID_BC_UI_QUIT_TITLE";
			public const string QUIT_MESSAGE = "ID_BC_UI_QUIT_MESSAGE";
			public const string QUIT_CONFIRM = "ID_BC_UI_QUIT_CONFIRM";
		}

		public static class LoadingScreen
		{
			public static class Landing
			{
				public const string KEY_PREFIX = "ID_BC_UI_LANDING_FLAVOUR_";
			}
		}

		public static class SceneNames
		{
			public const string HOME_GAME = "HomeGame";
			public const string HOME_BACKGROUND = "HomeBackground";
		}
	}
}
