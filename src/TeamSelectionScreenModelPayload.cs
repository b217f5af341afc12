/*
 * Screen payload holding a team selection model and a PVP flag.
 */
using blackcomb.common.services.quest;

public class TeamSelectionScreenModelPayload : ScreenModelPayload
{
    public TeamSelectionScreen.IModel model;

    public bool isPVP;
}
