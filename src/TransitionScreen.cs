/*
 * Screen that adds no behavior of its own. Each override forwards to UIScreen, and OnPop also
 * calls RemoveListeners, which has an empty body.
 */
using UnityEngine;

public class TransitionScreen : UIScreen
{
	public override void Initialize()
	{
		base.Initialize();
		
	}

	protected override void OnDestroy()
	{
		base.OnDestroy();
	}

	void AddListeners()
	{
		
	}

	void RemoveListeners()
	{
		
	}

	public override void OnPop()
	{
		base.OnPop();
		RemoveListeners();
	}
	
	public override void OnPush()
	{
		base.OnPush();
	}

	public override void OnReturn(UIScreen fromScreen)
	{
		base.OnReturn(fromScreen);
	}
}
