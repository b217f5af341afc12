/*
 * Answer listing the users recommended to the requesting player.
 */
using System.Collections.Generic;
using online.common.services;

namespace blackcomb.common.services.relation
{
	public class BlackcombRecommendedFriendsResponse
	{
		public List<UserInfo> recommendedUserList { get; set; }
	}
}
