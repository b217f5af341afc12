public partial class TutorialPlayAnimationOnCharacterNode
{
	public AbilityAnimation animation;
}
