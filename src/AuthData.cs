/// <summary>
/// What a social network hands back after a sign-in: the player's id there and a token the server can check.
/// </summary>
public class AuthData
{
	public string id;
	public string authToken;

	public AuthData(string id, string authToken)
	{
		this.id = id;
		this.authToken = authToken;
	}
}
