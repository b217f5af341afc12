using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Don't need to have mouse, raycasts, or anything else to register press events
/// </summary>
public class ActionEventTrigger : EventTrigger
{
	#region Member variables

	public List<EventDelegate> onPress = new List<EventDelegate>();
	
    // Switches active state immediately after Begin to allow active state scripts to take effect.
    // This is an artifact of the EventTrigger system...
    public bool SwitchActiveOnBegin {
        get { return switchActiveOnBegin; }
        set { switchActiveOnBegin = value; }
    }
	#endregion
    #region Overrides
    public override void Begin()
    {
        // Immediately fire on press events and dispatch the completed event.
        if(onPress != null && onPress.Count > 0)
            EventDelegate.Execute(onPress);

        // Toggle active state of this object if requested
		if (switchActiveOnBegin)
		{
			gameObject.SetActive(false);
			gameObject.SetActive(true);
		}

        DispatchComplete();
    }

    public override void End()
    {
        base.End();
    }
    #endregion
}
