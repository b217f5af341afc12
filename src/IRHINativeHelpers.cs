using System;
using System.Net;
using UnityEngine;

/// <summary>
/// What the native helper plugin offers the game: low-memory warnings, asynchronous texture uploads, disk space and
/// the device's proxy.
/// </summary>
public interface IRHINativeHelpers
{
}
