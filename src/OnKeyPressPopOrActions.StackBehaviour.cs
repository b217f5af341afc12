public partial class OnKeyPressPopOrActions
{
	/// <summary>
	/// Two stack placements, PushUnder or PushOver; the field below defaults to PushUnder.
	/// </summary>
	public enum StackBehaviour
	{
		PushUnder,
		PushOver
	}

	public StackBehaviour stackBehaviour = StackBehaviour.PushUnder;
}
