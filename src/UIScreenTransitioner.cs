using System.Collections.Generic;

// Class: UIScreenTransitioner
//
// The callbacks of a screen's transitions: PopTransitionComplete runs once
// the screen is off the stack and done transitioning.
//
public class UIScreenTransitioner
{
    public List<EventDelegate> PopTransitionComplete = new List<EventDelegate>();
}
