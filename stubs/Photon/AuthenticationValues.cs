// Stand-in for Photon Chat's ExitGames.Client.Photon.Chat.AuthenticationValues.
using System;

namespace ExitGames.Client.Photon.Chat
{
	public class AuthenticationValues
	{
		public CustomAuthenticationType AuthType { get; set; } = CustomAuthenticationType.None;

		public string UserId { get; set; }

		public string AuthGetParameters { get; set; }

		public void AddAuthParameter(string key, string value)
		{
			string separator = string.IsNullOrEmpty(AuthGetParameters) ? "" : "&";
			AuthGetParameters = string.Format("{0}{1}{2}={3}", AuthGetParameters, separator, Uri.EscapeDataString(key), Uri.EscapeDataString(value));
		}
	}
}
