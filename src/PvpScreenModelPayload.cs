public class PvpScreenModelPayload : ScreenModelPayload {
	
	public PvpScreenModelPayload() {
		tab = PvpScreen.Tabs.Matchup;
	}
	
}
