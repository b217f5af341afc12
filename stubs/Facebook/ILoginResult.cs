// Stand-in for the Facebook SDK for Unity's Facebook.Unity.ILoginResult: a login's answer, with the access token when signed in.
namespace Facebook.Unity
{
	public interface ILoginResult
	{
		AccessToken AccessToken { get; }
	}
}
