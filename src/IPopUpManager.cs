using System;

// A popup that the PopUpManager chains with others: it is opened by the action
// it hands out, and calls the close action when it goes away.
public interface IPopUpManager
{
    void SetCloseAction(Action action);
    Action GetOpenAction(string key);
}
