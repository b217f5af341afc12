using blackcomb.common;

namespace online.client.bootstrap
{
    /// <summary>
    /// Logging implementation specific to the Services API, 
    /// wrapping it allows clients to insert domain specific
    /// log filtering and provides a contract for the core services client.
    /// </summary>
    public interface IServiceLogger
    {
        /// <summary>
        /// Four levels, each with a plain and a Format overload; keep both in step when adding a
        /// level.
        /// </summary>
        void Debug(string message);
        
        void DebugFormat(string message, params object[] args);

        void Info(string message);

        void InfoFormat(string message, params object[] args);
        
        void Warn(string message);

        void WarnFormat(string message, params object[] args);
        
        void Error(string message);

        void ErrorFormat(string message, params object[] args);
    }
}
