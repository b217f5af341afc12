// Stand-in for Unity's UnityEngine.SocialPlatforms.ISocialPlatform.
using System;

namespace UnityEngine.SocialPlatforms
{
	/// <summary>
	/// Unity's ISocialPlatform also has score, leaderboard and achievement-loading members.
	/// </summary>
	public interface ISocialPlatform
	{
		ILocalUser localUser { get; }

		void ReportProgress(string achievementID, double progress, Action<bool> callback);

		void ShowAchievementsUI();
	}
}
