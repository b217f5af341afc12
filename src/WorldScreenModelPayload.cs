/*
 * Screen payload holding a location definition, an event definition and two display flags.
 */
using Lornetro;

public class WorldScreenModelPayload : ScreenModelPayload
{
	public bool animate = true;
	public SimLocationDefinition locDef;
	public SimEventBaseDefinition eventDef;
	public bool forceDisplayDialog = false;
}
