public partial class TutorialEnableInputNode
{
	/// <summary>
	/// The input system the node enables, InputManager by default.
	/// </summary>
	public enum Mode
	{
		InputManager,
		ScreenManager,
		Colliders,
		EasyTouch
	}

	public Mode mode = Mode.InputManager;
}
