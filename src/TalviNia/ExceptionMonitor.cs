/*
 * Every Report overload, including the IExceptionReporter entry point, ends in Report(string,
 * int), which logs a warning with a number for the priority and queues the message under a lock.
 * The lazily built shared instance owns that queue until LoadAndReportExceptions drains it.
 */
using System.Collections.Generic;
using UnityEngine;
using online.common.bootstrap.errorreporting;

namespace TalviNia
{
	// Class: ExceptionMonitor
	//
	// The game's error reports: each is logged at once with its priority, and
	// kept until LoadAndReportExceptions hands the pending ones on to the log.
	//
	public class ExceptionMonitor : IExceptionReporter
	{
		/// <summary>
		/// Cast to int for the logged priority: Info is 0 and Fatal is 4. Error, which is 2, is
		/// what the message-only and interface overloads use.
		/// </summary>
		public enum ReportType
		{
			Info,
			Warning,
			Error,
			Critical,
			Fatal,
		}

		private static ExceptionMonitor instance;

		private readonly List<string> pending = new List<string>();

		public static ExceptionMonitor Instance
		{
			get
			{
				if (instance == null)
				{
					instance = new ExceptionMonitor();
				}
				return instance;
			}
		}

		/// <summary>
		/// Dropping the instance also drops any messages still queued on it.
		/// </summary>
		public static void ResetStaticVariables()
		{
			instance = null;
		}

		public static void Report(string message)
		{
			Report(message, (int)ReportType.Error);
		}

		public static void Report(string message, ReportType type)
		{
			Report(message, (int)type);
		}

		/// <summary>
		/// LogPriority is cast directly, so low, mid and high log as 0, 1 and 2, the same numbers
		/// as Info, Warning and Error.
		/// </summary>
		public static void Report(string message, LogPriority priority)
		{
			Report(message, (int)priority);
		}

		public static void Report(string message, ExceptionMonitorType type)
		{
			Report("[" + type + "] " + message, (int)ReportType.Error);
		}

		public static void Report(string message, int priority)
		{
			Debug.LogWarning("<ExceptionMonitor> (" + priority + ") " + message);
			// Locks the list itself, the same object LoadAndReportExceptions locks, so a drain and
			// an add cannot interleave.
			lock (Instance.pending)
			{
				Instance.pending.Add(message);
			}
		}

		void IExceptionReporter.Report(string condition, string stackTrace)
		{
			Report(condition + "\n" + stackTrace, (int)ReportType.Error);
		}

		public void LoadAndReportExceptions()
		{
			lock (pending)
			{
				foreach (string message in pending)
				{
					Debug.Log("<ExceptionMonitor> reported: " + message);
				}
				pending.Clear();
			}
		}
	}
}
