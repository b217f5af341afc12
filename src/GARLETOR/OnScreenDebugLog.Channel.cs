/*
 * Names the channels of the on-screen log; just a default one exists.
 */
namespace GARLETOR
{
	public partial class OnScreenDebugLog
	{
		public enum Channel
		{
			Default
		}
	}
}
