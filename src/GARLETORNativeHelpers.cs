/*
 * Bridges Unity to a native helper library. Awake picks a renderer code from the graphics device,
 * initializes the library and caches its render event function, and sets Connected only if the
 * library loaded. GLTexSubImage2DAsync pins the pixel array, wraps it in a GraphicsCommand
 * registered by job ID, and passes the command's GC handle to the native call, which later calls
 * GraphicsCallbackFromNative to unpin the array and mark the command complete. The CallbackWorker
 * coroutine runs while there are listeners or pending commands; it issues the plugin event at end
 * of frame, fires completion callbacks and drops finished commands. Android helpers query disk
 * space and proxy settings through Java calls.
 */
using UnityEngine;
using System;
using System.Runtime.InteropServices;
using System.Net;
using System.Collections;
using System.Collections.Generic;
using AOT;
using online.common.services.photon;

public partial class GARLETORNativeHelpers : MonoBehaviour, IRHINativeHelpers
{
	/// <summary>
	/// Set by the first Awake; any later instance returns early from Awake and leaves it unchanged.
	/// </summary>
	private static GARLETORNativeHelpers _instance = null;
	
	private LowMemoryWarningEventHandler _lowMemoryWarningEvent;
	/// <summary>
	/// Counts add and remove calls on LowMemoryWarningEvent; together with _graphicsCallsPending it
	/// decides whether CallbackWorker keeps running.
	/// </summary>
	private int _lowmemoryEventListenerCount = 0;
	
	/// <summary>
	/// True while the CallbackWorker loop should run; CheckCallbackWorker compares against its
	/// previous value so a new coroutine starts only on a false-to-true change.
	/// </summary>
	private bool _callbackWorkerRunning = false;
	private bool _connected = false;
	
	private const int RENDERER_GLES2 = 1;
    private const int RENDERER_GLES3 = 2;
	private const int RENDERER_METAL = 3;
	/// <summary>
	/// Event ID passed to GL.IssuePluginEvent so the native side checks its queue of graphics
	/// commands.
	/// </summary>
	private const int GRAPHICS_PLUGIN_EVENT_CHECK_QUEUE = 1;

	[DllImport("rhinativehelpers")]
	private static extern int GARLETORNativeHelpers_Init(int gpu);
	[DllImport("rhinativehelpers")]
	private static extern int GARLETORNativeHelpers_Exit();
	[DllImport("rhinativehelpers")]
	private static extern void GARLETORNativeHelpers_TexSubImage2D(GraphicsCallbackFromNativeDelegate callback, IntPtr callbackParam, IntPtr textureHandle, int miplevel, int x, int y, int width, int height, IntPtr data);
	[DllImport("rhinativehelpers")]
	private static extern IntPtr GARLETORNativeHelpers_GetRenderEventFunc();

	/// <summary>
	/// Set when a command is registered and cleared once the plugin event is issued, so one event
	/// covers every command registered before the next end of frame.
	/// </summary>
	private bool _graphicsCallsToIssue = false;
	/// <summary>
	/// Number of registered commands whose completion CallbackWorker has not yet handled.
	/// </summary>
	private int _graphicsCallsPending = 0;
	
	/// <summary>
	/// Commands keyed by job ID, kept referenced here until CallbackWorker sees them completed.
	/// </summary>
	private Dictionary<int, GraphicsCommand> _inFlightGraphicsCommands = new Dictionary<int, GraphicsCommand>();
	/// <summary>
	/// Reused scratch list because entries cannot be removed from the dictionary while it is being
	/// enumerated.
	/// </summary>
	private List<int> _toRemove = new List<int>();
	
	// pointers to native functions that are called
	private IntPtr _graphicsRenderEventFunc = IntPtr.Zero;
	
	/// <summary>
	/// State of one asynchronous native graphics call: the pinned buffers to release, a completed
	/// flag set from native code, and an optional callback run later by CallbackWorker with the job
	/// ID.
	/// </summary>
	private class GraphicsCommand
	{
		public GCHandle[] _pinnedObjectsToClear;
		public bool _completed;
		public GraphicsCallCompletedCallback _callback;
		public int _jobID;
		private GCHandle _handleToSelf;
		
		/// <summary>
		/// Shared by all commands; each construction takes the next value, starting again at 0
		/// after ResetStaticVariables.
		/// </summary>
		private static int _jobIDCounter = 0;
		
		public GraphicsCommand(GCHandle[] pinned = null, GraphicsCallCompletedCallback callback = null)
		{
			_pinnedObjectsToClear = pinned;
			_completed = false;
			_callback = callback;
			_jobID = _jobIDCounter++;
			// GCHandle to object in heap that can be passed into native functions in void* arg to receive back later
			_handleToSelf = GCHandle.Alloc(this, GCHandleType.Normal);
		}
		
		public static void ResetStaticVariables()
		{
			GraphicsCommand._jobIDCounter = 0;
		}
		
		/// <summary>
		/// The pointer form of the self handle; GraphicsCallbackFromNative turns it back into this
		/// command and frees it.
		/// </summary>
		public IntPtr GetHandleIntPtr()
		{
			return GCHandle.ToIntPtr(_handleToSelf);
		}
	}

	/// <summary>
	/// Each add or remove adjusts the listener count and rechecks the worker, so the first
	/// subscriber starts CallbackWorker.
	/// </summary>
	public event LowMemoryWarningEventHandler LowMemoryWarningEvent {
		add {
			_lowMemoryWarningEvent += value;
			_lowmemoryEventListenerCount++;
			CheckCallbackWorker();
		}
		remove {
			_lowMemoryWarningEvent -= value;
			_lowmemoryEventListenerCount--;
			CheckCallbackWorker();
		}
	}

	/// <summary>
	/// Recomputes whether the worker should run; once this is false the running loop exits after
	/// its current pass. Example: with 0 listeners and 1 pending call the worker runs, and after
	/// that call completes the pending count is 0 and the loop stops.
	/// </summary>
	private void CheckCallbackWorker()
	{
		bool wasRunning = _callbackWorkerRunning;
		// have the callback worker run even if no one is listening to the lowmemory event for the purposes of
		// processing graphics callbacks
		_callbackWorkerRunning = _lowmemoryEventListenerCount > 0 || _graphicsCallsPending > 0;
		if (!wasRunning && _callbackWorkerRunning)
		{
			StartCoroutine(CallbackWorker());
		}
	}

	private static int DordaLiaApp_GetLowMemoryWarning()
	{
		return 0;
	}

	public static void ResetStaticVariables()
	{
		GARLETORNativeHelpers._instance = null;
		GARLETORNativeHelpers.GraphicsCommand.ResetStaticVariables();
	}

	/// <summary>
	/// Only the first instance initializes, and it is kept across scene loads. A missing native
	/// library is caught as DllNotFoundException and leaves Connected false. Any device type other
	/// than GLES3 or Metal is reported as GLES2.
	/// </summary>
	public void Awake()
	{
		if (_instance != null)
			return;

		UnityEngine.Object.DontDestroyOnLoad (this.gameObject);
		_instance = this;

		try
		{
			int gpuInt = RENDERER_GLES2;

			// initialize native libraries and get graphics command buffer
			if (SystemInfo.graphicsDeviceType == UnityEngine.Rendering.GraphicsDeviceType.OpenGLES2)
				gpuInt = RENDERER_GLES2;
			else if (SystemInfo.graphicsDeviceType == UnityEngine.Rendering.GraphicsDeviceType.OpenGLES3)
				gpuInt = RENDERER_GLES3;
			else if (SystemInfo.graphicsDeviceType == UnityEngine.Rendering.GraphicsDeviceType.Metal)
				gpuInt = RENDERER_METAL;

			GARLETORNativeHelpers_Init(gpuInt);
			getGraphicsFunctions();
			_connected = true;
		}
		catch (DllNotFoundException)
		{
			_connected = false;
		}
	}

	public void Destroy()
	{
        GARLETORNativeHelpers_Exit();
		_instance = null;
	}

	public bool Connected()
	{
		return _connected;
	}

	public static GARLETORNativeHelpers Instance()
	{
		return _instance;
	}

	/// <summary>
	/// Each pass checks for low memory, waits for end of frame, and issues the plugin event if
	/// commands were registered since the last issue. It then runs callbacks for completed commands
	/// and removes them before rechecking whether to continue.
	/// </summary>
	private IEnumerator CallbackWorker()
	{
		// run while the lowmemory event has listeners OR when we have graphics callbacks in flight
		while (_callbackWorkerRunning)
		{
			int isLow = DordaLiaApp_GetLowMemoryWarning();

			if (isLow == 1 && _lowMemoryWarningEvent != null)
			{
				_lowMemoryWarningEvent();
			}
			
			yield return new WaitForEndOfFrame();
			if (_graphicsCallsToIssue)
			{
				_graphicsCallsToIssue = false;
				GL.IssuePluginEvent(_graphicsRenderEventFunc, GRAPHICS_PLUGIN_EVENT_CHECK_QUEUE);
			}
			Dictionary<int, GraphicsCommand>.Enumerator enumer = _inFlightGraphicsCommands.GetEnumerator();
			_toRemove.Clear();
			while (enumer.MoveNext())
			{
				GraphicsCommand cmd = enumer.Current.Value;
				if (cmd._completed)
				{
					if (cmd._callback != null)
						cmd._callback(cmd._jobID);
					_toRemove.Add (enumer.Current.Key);
					_graphicsCallsPending--;
				}
			}
			for (int i = 0; i < _toRemove.Count; ++i)
			{
				_inFlightGraphicsCommands.Remove(_toRemove[i]);
			}
			_toRemove.Clear();
			// May set _callbackWorkerRunning to false, which ends this loop; it cannot start a
			// second coroutine while this one is marked running.
			CheckCallbackWorker();
			
		}
	}
	
	/// <summary>
	/// Fetches the native render event function once and reuses the cached pointer afterwards.
	/// </summary>
	private void getGraphicsFunctions()
	{
		if (_graphicsRenderEventFunc == IntPtr.Zero)
		{
			_graphicsRenderEventFunc = GARLETORNativeHelpers_GetRenderEventFunc();
		}
	}

	/// <summary>
	/// Called from native code when a command finishes. It only frees the pinned buffers and the
	/// self handle and sets the completed flag; the user callback runs later in CallbackWorker.
	/// </summary>
	[MonoPInvokeCallback(typeof(GraphicsCallbackFromNativeDelegate))]
	private static void GraphicsCallbackFromNative(IntPtr gfxcommand)
	{
		GCHandle handle = GCHandle.FromIntPtr(gfxcommand);
		GraphicsCommand command = handle.Target as GraphicsCommand;
		
		if (command._pinnedObjectsToClear != null)
		{
			for (int i = 0; i < command._pinnedObjectsToClear.Length; ++i)
			{
				command._pinnedObjectsToClear[i].Free();
			}
		}
		command._pinnedObjectsToClear = null; // they will be GC'd now
		command._completed = true;
		handle.Free(); // kill the reference-to-self
	}

	/// <summary>
	/// Runs before the native call, so the dictionary keeps the command reachable and the worker is
	/// running before native code can report completion.
	/// </summary>
	private void RegisterGraphicsCommand(GraphicsCommand cmd)
	{
		_graphicsCallsPending++;
		_graphicsCallsToIssue = true;
		CheckCallbackWorker();
		_inFlightGraphicsCommands[cmd._jobID] = cmd;
	}

	/// <summary>
	/// Returns the job ID later passed to the callback, or -1 when the native library is not
	/// connected. The Color32 array stays pinned until GraphicsCallbackFromNative frees it, so the
	/// GC cannot move it while native code reads it.
	/// </summary>
	public int GLTexSubImage2DAsync(IntPtr textureHandle, int miplevel, int x, int y, int width, int height, Color32[] data, GraphicsCallCompletedCallback callback = null)
	{
		if (!Connected())
		{
			return -1;
		}
		GCHandle[] pinnedData = new GCHandle[1];
		pinnedData[0] = GCHandle.Alloc(data, GCHandleType.Pinned);
		GraphicsCommand cmd = new GraphicsCommand(pinnedData, callback);
		RegisterGraphicsCommand(cmd);

		// data stays pinned to avoid object move during asynchronous operation
		GARLETORNativeHelpers_TexSubImage2D(
		           GARLETORNativeHelpers.GraphicsCallbackFromNative,
		           cmd.GetHandleIntPtr(),
		           textureHandle,
		           miplevel,
		           x,
		           y,
		           width,
		           height,
		           pinnedData[0].AddrOfPinnedObject()
		           );

		return cmd._jobID;
	}

	/// <summary>
	/// Calls a static Java method and returns its integer result as the free space in MB.
	/// </summary>
	public int GetFreeDiskSpaceMB()
	{
		AndroidJavaClass native = new AndroidJavaClass(AuthenticatePhotonClientResponse.StopAllConnections("", 5636));
		return native.CallStatic<int>(AuthenticatePhotonClientResponse.StopAllConnections("", 9650));
	}

	/// <summary>
	/// Reads host, port, username and password from static Java calls. Returns null unless both
	/// host and port are non-empty, and adds credentials only when both username and password are
	/// non-empty. A non-numeric port makes Int32.Parse throw FormatException.
	/// </summary>
	public WebProxy GetProxy()
	{
		AndroidJavaObject proxyNative = new AndroidJavaObject(AuthenticatePhotonClientResponse.StopAllConnections("", 8336));
		
		string host = proxyNative.CallStatic<string> (AuthenticatePhotonClientResponse.StopAllConnections("", 5756), AuthenticatePhotonClientResponse.StopAllConnections("", 5624));
		string port = proxyNative.CallStatic<string> (AuthenticatePhotonClientResponse.StopAllConnections("", 7307), AuthenticatePhotonClientResponse.StopAllConnections("", 9198));
		string username = proxyNative.CallStatic<string> (AuthenticatePhotonClientResponse.StopAllConnections("", 7272), AuthenticatePhotonClientResponse.StopAllConnections("", 7709));
		string password = proxyNative.CallStatic<string> (AuthenticatePhotonClientResponse.StopAllConnections("", 8209), AuthenticatePhotonClientResponse.StopAllConnections("", 6890));
		
		if (!string.IsNullOrEmpty(host) && !string.IsNullOrEmpty(port))
		{
			WebProxy proxy = new WebProxy(host, Int32.Parse(port));
			
			if (!string.IsNullOrEmpty(username) && !string.IsNullOrEmpty(password))
			{
				proxy.Credentials = new NetworkCredential(username, password);
			}
			
			return proxy;
		}
		else
		{
			return null;
		}
	}
}
