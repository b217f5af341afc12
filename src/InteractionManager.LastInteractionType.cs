public partial class InteractionManager
{
	// The type of the last interaction begun; the playback picks its follow-up animation from it.
	public InteractionType LastInteractionType { get; private set; }
}
