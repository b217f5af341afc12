using System;
using System.Net;
using UnityEngine;

/// <summary>
/// What the native helper plugin offers the game: low-memory warnings, asynchronous texture uploads, disk space and
/// the device's proxy.
/// </summary>
public interface IRHINativeHelpers
{
	event LowMemoryWarningEventHandler LowMemoryWarningEvent;

	bool Connected();

	int GLTexSubImage2DAsync(IntPtr textureHandle, int miplevel, int x, int y, int width, int height, Color32[] data, GraphicsCallCompletedCallback callback = null);

	int GetFreeDiskSpaceMB();

	WebProxy GetProxy();
}
