// Stand-in for Unity's UnityEngine.SystemInfo: values of this machine where it has them, plain values otherwise.
using System;

namespace UnityEngine
{
	public class SystemInfo
	{
		public static string deviceUniqueIdentifier { get; set; } = "standin-" + Environment.MachineName.ToLowerInvariant();

		public static string deviceModel { get; set; } = "StandIn Device";

		public static string operatingSystem
		{
			get { return Environment.OSVersion.ToString(); }
		}

		public static int systemMemorySize
		{
			get { return (int)(GC.GetGCMemoryInfo().TotalAvailableMemoryBytes / (1024 * 1024)); }
		}

		public static int processorCount
		{
			get { return Environment.ProcessorCount; }
		}

		public static string processorType
		{
			get { return System.Runtime.InteropServices.RuntimeInformation.ProcessArchitecture.ToString(); }
		}

		/// <summary>
		/// The graphics values are fixed and can be set; Unity reports the real device's values,
		/// and none of them can be set.
		/// </summary>
		public static int graphicsMemorySize { get; set; } = 1024;

		public static string graphicsDeviceName { get; set; } = "StandIn GPU";

		public static string graphicsDeviceVendor { get; set; } = "StandIn";

		public static string graphicsDeviceVersion { get; set; } = "OpenGL ES 3.0";

		public static Rendering.GraphicsDeviceType graphicsDeviceType { get; set; } = Rendering.GraphicsDeviceType.OpenGLES3;

		public static int maxTextureSize
		{
			get { return 4096; }
		}
	}
}
