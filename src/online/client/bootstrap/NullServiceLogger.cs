/*
 * Implements IServiceLogger with empty methods, so code holding it can log without null checks.
 */
namespace online.client.bootstrap
{
	/// <summary>
	/// A logger that drops everything, for clients made without one.
	/// </summary>
	public sealed class NullServiceLogger : IServiceLogger
	{
		/// <summary>
		/// One shared instance serves every caller, since it holds no state.
		/// </summary>
		public static readonly NullServiceLogger Instance = new NullServiceLogger();

		public void Debug(string message) { }

		public void DebugFormat(string message, params object[] args) { }

		public void Info(string message) { }

		public void InfoFormat(string message, params object[] args) { }

		public void Warn(string message) { }

		public void WarnFormat(string message, params object[] args) { }

		public void Error(string message) { }

		public void ErrorFormat(string message, params object[] args) { }
	}
}
