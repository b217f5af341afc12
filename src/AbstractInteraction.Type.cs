public abstract partial class AbstractInteraction
{
	/// <summary>
	/// Each concrete interaction reports which interaction kind it is.
	/// </summary>
	public abstract InteractionType Type { get; }
}
