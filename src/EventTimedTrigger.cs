using UnityEngine;

/// <summary>
/// Triggers an event after a time.
/// </summary>
public class EventTimedTrigger : EventTrigger
{
	[SerializeField] protected float time;
	[SerializeField] protected float inactiveTime; // only happens if > 0
	[SerializeField] protected bool disableInput=true;


	/// <summary>
	/// Begin this instance.
	/// </summary>
	public override void Begin()
	{
		if(switchActiveOnBegin)
		{
			gameObject.SetActive(false);
			gameObject.SetActive(true);
		}
			
		if(disableInput && ScreenManager.Instance.InputEnabled)
			ScreenManager.Instance.DisableInput();
		
		// in case End was called already once
		CancelInvoke("DispatchComplete");
		Invoke("DispatchComplete", time);

		CancelInvoke("SetInactive");
		if(inactiveTime > 0) 
			Invoke("SetInactive", inactiveTime);
	}


	/// <summary>
	/// End this instance.
	/// </summary>
	public override void End()
	{
		CancelInvoke("DispatchComplete");
		if(disableInput && !ScreenManager.Instance.InputEnabled)
			ScreenManager.Instance.EnableInput();
	}


	private void SetInactive()
	{
		gameObject.SetActive(false);
	}
}
