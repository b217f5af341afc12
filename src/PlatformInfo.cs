using System;
using UnityEngine;

/// <summary>
/// The build's version as the platform reports it: the version name ("1.2.3"), the version code made from it
/// (1.2.3 gives 10203) and where they were read from.
/// </summary>
public static class PlatformInfo
{
	static string s_VersionName;

	public static void ResetStaticVariables()
	{
		s_VersionName = null;
	}

	public static string GetVersion()
	{
		return VersionName();
	}

	public static string VersionName()
	{
		if (s_VersionName == null)
		{
			s_VersionName = string.IsNullOrEmpty(Application.version) ? "0.0.0" : Application.version;
		}
		return s_VersionName;
	}

	public static int VersionCode()
	{
		int code = 0;
		string[] parts = VersionName().Split('.');
		for (int i = 0; i < 3; i++)
		{
			int part = 0;
			if (i < parts.Length)
			{
				int.TryParse(parts[i], out part);
			}
			code = code * 100 + Math.Min(Math.Max(part, 0), 99);
		}
		return code;
	}

	public static string VersionSource()
	{
		return Application.platform + " Application.version";
	}
}
