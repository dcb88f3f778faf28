using System;
using System.Reflection;

namespace Daltemex.QuickLink.Logging.Interfaces
{
    /// <summary>
    /// Writes the QuickLink programs' messages; LogError with a method also writes the values of its
    /// parameters, in order.
    /// </summary>
    public interface ILogService
    {
        void TypeOfLogService(Type logClass);

        void LogFatal(string message);

        void LogError(string message);

        void LogError(Exception ex);

        void LogError(Exception e, MethodBase method, params object[] values);

        void LogWarn(string message);

        void LogInfo(string message);

        void LogDebug(string message);
    }
}
