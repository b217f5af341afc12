using System;

namespace online.common.services.accounts
{
	public class UserDTO
	{
		public long id;
		public string username;
		public string displayName;
		public string email;
		public string countryCode;
		public string imageUrl;
		public string meta;
		public DateTime? createdOn;
		public DateTime? lastLoginOn;
	}
}
