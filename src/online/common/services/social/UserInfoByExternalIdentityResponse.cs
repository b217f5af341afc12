namespace online.common.services.social
{
	public class UserInfoByExternalIdentityResponse
	{
		public online.common.services.UserInfo[] users;
	}
}
