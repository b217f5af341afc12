using System.Collections.Generic;
using GARLETOR;

/// <summary>
/// Joins a listener to the sim manager's OnSimEvents: each batch is handed on event by event, in order.
/// </summary>
public class SimEventHandler
{
    private readonly SimEventListener listener;

    public SimEventHandler(SimEventListener listener)
    {
        this.listener = listener;
    }

    public void OnSimEvents(List<SimEvent> simEvents)
    {
        for (int i = 0; i < simEvents.Count; i++)
        {
            listener.OnSimEvent(simEvents[i]);
        }
    }
}
