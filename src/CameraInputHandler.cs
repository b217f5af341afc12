/*
 * Switches a UICamera's event receiver mask between its saved default and zero, and tracks that
 * state in IsInputEnabled. Awake captures the default, OnEnable starts disabled when the input
 * manager is off and this object's tag is not excluded, and OnDisable restores the default.
 */
using UnityEngine;

public class CameraInputHandler : MonoBehaviour
{
	public bool IsInputEnabled { get; private set; }

	int defaultEventMask;
	int currentEventMask;
	UICamera uiCamera;

	void Awake() 
	{
		uiCamera = GetComponent<UICamera>();
		SaveDefaultEventMask();
		IsInputEnabled = true;
	}
	
	public void SaveDefaultEventMask()
	{
		defaultEventMask = (int)uiCamera.eventReceiverMask;
		currentEventMask = (int)uiCamera.eventReceiverMask;
	}

	void OnEnable()
	{
		if (BlackcombServiceLocator.IsRegistered<BlackcombInputManager>())
		{
			BlackcombInputManager inputMgr = BlackcombServiceLocator.Get<BlackcombInputManager>();
			if (!inputMgr.IsEnabled && !inputMgr.IsTagExcluded(gameObject.tag))
				EnableInput(false);
		}
	}

	void OnDisable()
	{
		EnableInput(true);
	}
	
	public void EnableInput(bool isEnabled = true)
	{
		if (isEnabled)
			currentEventMask = defaultEventMask;
		else
			currentEventMask = 0;
		
		UpdateToCurrentMask();

		IsInputEnabled = isEnabled;
		
	}

	/// <summary>
	/// While this handler is enabled but ScreenManager has input off, the mask is left alone; in
	/// every other case currentEventMask is written back each frame.
	/// </summary>
	void Update() 
	{
		if (IsInputEnabled && !ScreenManager.Instance.InputEnabled)
			return;
		
		// For when ScreenManager does not explicitly disable input 
		UpdateToCurrentMask();
	}

	void UpdateToCurrentMask()
	{
		uiCamera.eventReceiverMask = currentEventMask;
	}
}
