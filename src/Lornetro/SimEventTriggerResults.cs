namespace Lornetro
{
    // What an effect answers when an event is passed to it: let the next effects see it too, or stop there.
    public enum SimEventTriggerResults
    {
        Continue,
        StopProcessing,
    }
}
