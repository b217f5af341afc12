/*
 * Carries which friend action happened; readonly, so fixed at construction.
 */
namespace Lornetro.Events
{
	public partial class OnSocialEvent
	{
		public readonly SocialEventType type;
	}
}
