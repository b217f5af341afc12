//Could make this a subclass of character animator, but do we really need that be on gameobject
public class AbilityAnimationContainer
{
    /// <summary>
    /// A plain class rather than a component, so it cannot sit on a GameObject.
    /// </summary>
    public VisualPlayerAgent animationTarget;
    public CharacterAnimator.AbilityAnimation animationType;
    
}
