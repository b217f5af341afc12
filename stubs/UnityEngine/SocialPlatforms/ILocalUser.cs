// Stand-in for Unity's UnityEngine.SocialPlatforms.ILocalUser.
using System;

namespace UnityEngine.SocialPlatforms
{
	/// <summary>
	/// Unity's ILocalUser also has friends, underage and the IUserProfile members.
	/// </summary>
	public interface ILocalUser
	{
		bool authenticated { get; }

		void Authenticate(Action<bool> callback);
	}
}
