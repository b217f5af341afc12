/*
 * Friend actions an OnSocialEvent reports, from searching to removing a friend.
 */
namespace Lornetro.Events
{
	public enum SocialEventType
	{
		SearchForFriends,
		RequestToAdd,
		AcceptRequest,
		RejectRequest,
		RemoveFriend,
	}
}
