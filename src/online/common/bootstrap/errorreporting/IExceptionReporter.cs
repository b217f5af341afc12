namespace online.common.bootstrap.errorreporting
{
    /// <summary>
    /// Basic interface for reporting exceptions.
    /// </summary>
    public interface IExceptionReporter
    {
        /// <summary>
        /// Takes the condition and stack trace as strings rather than as an exception object.
        /// </summary>
        void Report(string condition, string stackTrace);
    }
}
