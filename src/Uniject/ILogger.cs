/*
 * Logging contract with plain and formatted messages at log, warning and error levels, plus a
 * settable prefix.
 */
using System;
using Object = System.Object;

namespace Uniject
{
    public interface ILogger
    {
        void Log(string message);

        void Log(string message, params Object[] formatArgs);

        void LogWarning(string message, params Object[] formatArgs);

        void LogError(string message, params Object[] formatArgs);

        String prefix { get ; set ; }
    }
}
