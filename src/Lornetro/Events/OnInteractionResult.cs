/*
 * Wraps the battle sim event of an interaction's result; fixed at construction.
 */
namespace Lornetro.Events
{
	public partial class OnInteractionResult
	{
		public readonly BlackSimEvent simEvent;
	}
}
