/*
 * Abstract base for screen payloads, carrying one sim tunable definition.
 */
using Lornetro;

public abstract class ScreenModelPayload
{
    public SimTunableObject screenSimDefinition;
}
