/// <summary>
/// Called when the device reports that it is low on memory.
/// </summary>
public delegate void LowMemoryWarningEventHandler();
