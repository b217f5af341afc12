/*
 * Material view for echo models that forwards lowercase press events to its OnPress.
 */
using UnityEngine;

public class EchoView : MaterialView {
	public void Configure(EchoViewModel model){
		base.Configure (model);
	}
	
	private void onPress(bool isPressed){
		OnPress (isPressed);
	}
}
