namespace Lornetro.Events
{
	public partial class OnInteractionInvoke
	{
		/// <summary>
		/// Wraps the battle sim event of an invoked interaction; fixed at construction.
		/// </summary>
		public readonly BlackSimEvent simEvent;
	}
}
