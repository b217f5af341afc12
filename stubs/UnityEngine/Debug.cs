// Stand-in for Unity's UnityEngine.Debug: log lines go to the console (and to Application.logMessageReceived).
using System;

namespace UnityEngine
{
	public class Debug
	{
		/// <summary>A development build (Unity's build setting); the host sets it, a release build by default.</summary>
		public static bool isDebugBuild { get; set; }

		static void Write(LogType type, object message, Object context)
		{
			string text = message == null ? "Null" : message.ToString();
			string prefix = type == LogType.Log ? "" : "[" + type + "] ";
			if (type == LogType.Log)
				Console.Out.WriteLine(prefix + text);
			else
				Console.Error.WriteLine(prefix + text);
			Application.RaiseLog(text, type);
		}

		public static void Log(object message)
		{
			Write(LogType.Log, message, null);
		}

		public static void LogWarning(object message)
		{
			Write(LogType.Warning, message, null);
		}

		public static void LogError(object message)
		{
			Write(LogType.Error, message, null);
		}

		public static void LogException(Exception exception)
		{
			Write(LogType.Exception, exception, null);
		}
	}
}
