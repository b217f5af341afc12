// Stand-in for Unity's UnityEngine.SocialPlatforms.Local: the platform used when no other is active; there is no social service here, so sign-in fails and reports are refused.
using System;

namespace UnityEngine.SocialPlatforms
{
	public class Local : ISocialPlatform
	{
		readonly LocalUser user = new LocalUser();

		public ILocalUser localUser
		{
			get { return user; }
		}

		public void ReportProgress(string achievementID, double progress, Action<bool> callback)
		{
			Debug.Log("Social.ReportProgress " + achievementID + " " + progress + " (no social platform)");
			if (callback != null)
				callback(false);
		}

		public void ShowAchievementsUI()
		{
			Debug.Log("Social.ShowAchievementsUI (no social platform)");
		}

		sealed class LocalUser : ILocalUser
		{
			public bool authenticated
			{
				get { return false; }
			}

			public void Authenticate(Action<bool> callback)
			{
				Debug.Log("Social.localUser.Authenticate (no social platform)");
				if (callback != null)
					callback(false);
			}
		}
	}
}
