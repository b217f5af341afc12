public partial class SimTransformModeBehaviour
{
	public enum TransformType
	{
		AnimationController,
		CharacterSwap,
	}

	/// <summary>
	/// Selects animation controller change or character swap for this transform.
	/// </summary>
	public TransformType transformType;
}
