using System;

/// <summary>
/// Called by the native graphics plugin when a queued command has run; the argument is the command's handle.
/// </summary>
public delegate void GraphicsCallbackFromNativeDelegate(IntPtr gfxcommand);
