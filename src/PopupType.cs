// What AutoDrawOrDefeatPopup offers: a draw the player may call, or a defeat that comes when its timer runs out.
public enum PopupType
{
    AutoDraw,
    AutoDefeat,
}
