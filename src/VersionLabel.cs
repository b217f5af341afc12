using UnityEngine;

/// <summary>
/// The text that shows the game's version (settings screen, debug console).
/// </summary>
public static class VersionLabel
{
	public static string GetVersionText()
	{
		return "v" + Application.version;
	}
}
