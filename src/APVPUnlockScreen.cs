/*
 * A pop-up screen whose close button pops the screen and then runs a stored callback. The callback
 * can be set through Fill, which returns the screen for chaining, or through SetCloseAction from
 * the pop-up interface; whichever is called last wins.
 */
using UnityEngine;
using Lornetro;
using TalviNia;
using TalviNia.Tags;

public class APVPUnlockScreen : BlackcombScreen, IPopUpManager
{
	private System.Action onCloseScreen;

	//----------------------------------------------------------------------
	public override void OnPush()
	{
		base.OnPush();
	}

	//----------------------------------------------------------------------
	public APVPUnlockScreen Fill(System.Action callback)
	{
		onCloseScreen = callback;
		return this;
	}

	//----------------------------------------------------------------------
	public override void OnReturn(UIScreen fromScreen) 
	{
		base.OnReturn(fromScreen);
	}

	#region IPopUpManager implementation

	//----------------------------------------------------------------------
	public void SetCloseAction(System.Action action)
	{
		onCloseScreen = action;
	}

	//----------------------------------------------------------------------
	public System.Action GetOpenAction(string key)
	{
		// The key is ignored, so every key yields an action that pushes this screen type.
		return OpenScreen;
	}

	//----------------------------------------------------------------------
	private void OpenScreen()
	{
		ScreenManager.Instance.PushScreen<APVPUnlockScreen>();
	}

	#endregion

	//----------------------------------------------------------------------
	[RagTagButton("Close_Btn")]
	public void OnCloseButtonClick()
	{
		ScreenManager.Instance.PopScreen<APVPUnlockScreen>();
		// The callback runs after the pop and is then cleared, so it fires at most once per
		// assignment.
		if (onCloseScreen != null)
		{
			onCloseScreen();
			onCloseScreen = null;
		}
	}
}
