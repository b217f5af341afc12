/*
 * Declares the four team-slot actions the node can take, defaulting to SelectEddie, and a private
 * SimAgentTypes slot type field.
 */
using Lornetro;

public partial class TestSelectTeamSlotButtonNode
{
    public enum TeamSelectScreenActions
    {
        SelectEddie,
        SelectAlly,
        DeselectEddie,
        DeselectAlly
    }

    public TeamSelectScreenActions actionToTake = TeamSelectScreenActions.SelectEddie;

    private SimAgentTypes slotTypeToSelect;
}
