/// <summary>
/// Holds trigger-name string constants; ON_ENTER is the only one defined.
/// </summary>
public class TutorialTriggerName
{
	public const string ON_ENTER = "OnEnter";
}
