using Lornetro;

public abstract partial class AbstractInteraction
{
	// Raised on each input (and each frame for the rapid interactions) with the tier reached and the values the visuals show.
	public delegate void InputHandler(InteractionResultType resultType, params float[] values);

	public InputHandler OnInput { get; set; }
}
