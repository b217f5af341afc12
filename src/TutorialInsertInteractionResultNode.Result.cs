/*
 * Holds the interaction result type that the node inserts.
 */
using Lornetro;

public partial class TutorialInsertInteractionResultNode
{
    public InteractionResultType result;
}
