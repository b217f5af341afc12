/// <summary>
/// Payload naming which PvP tab opens; the default is Matchup.
/// </summary>
public class PvpScreenModelPayload : ScreenModelPayload {
	
	public PvpScreen.Tabs tab;
	
	public PvpScreenModelPayload() {
		tab = PvpScreen.Tabs.Matchup;
	}
	
}
