// Stand-in for the Facebook SDK for Unity's Facebook.Unity.AccessToken: the signed-in user and the token.
namespace Facebook.Unity
{
	public class AccessToken
	{
		public string UserId { get; private set; }

		public string TokenString { get; private set; }
	}
}
