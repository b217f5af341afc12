/*
 * Sends IServiceLogger output to Unity's console: debug and info as plain log entries, warnings
 * and errors at their own levels.
 */
using UnityEngine;

namespace online.client.bootstrap
{
	/// <summary>
	/// Writes the service layer's log to Unity's log.
	/// </summary>
	public class UnityHttpLogger : IServiceLogger
	{
		public void Debug(string message)
		{
			UnityEngine.Debug.Log(message);
		}

		/// <summary>
		/// The Format variants build the text with string.Format, so a message with more
		/// placeholders than arguments throws FormatException here.
		/// </summary>
		public void DebugFormat(string message, params object[] args)
		{
			UnityEngine.Debug.Log(string.Format(message, args));
		}

		public void Info(string message)
		{
			UnityEngine.Debug.Log(message);
		}

		public void InfoFormat(string message, params object[] args)
		{
			UnityEngine.Debug.Log(string.Format(message, args));
		}

		public void Warn(string message)
		{
			UnityEngine.Debug.LogWarning(message);
		}

		public void WarnFormat(string message, params object[] args)
		{
			UnityEngine.Debug.LogWarning(string.Format(message, args));
		}

		public void Error(string message)
		{
			UnityEngine.Debug.LogError(message);
		}

		public void ErrorFormat(string message, params object[] args)
		{
			UnityEngine.Debug.LogError(string.Format(message, args));
		}
	}
}
