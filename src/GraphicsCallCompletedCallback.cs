/// <summary>
/// Called on the main thread once an asynchronous graphics call has completed, with its job id.
/// </summary>
public delegate void GraphicsCallCompletedCallback(int jobId);
