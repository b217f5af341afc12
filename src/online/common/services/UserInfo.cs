using System;
using System.Collections.Generic;

namespace online.common.services
{
	public class UserInfo
	{
		public string userId;
		public string username;
		public string displayName;
		public string countryCode;
		public string imageUrl;
		public string meta;
		public Dictionary<string, string> externalIds;
		public DateTime? lastLoginOn;
	}
}
