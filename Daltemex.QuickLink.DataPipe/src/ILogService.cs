using System;
using System.Reflection;

namespace Daltemex.QuickLink.Logging.Interfaces
{
    /// <summary>
    /// Logging service of the QuickLink programs (implemented by Daltemex.QuickLink's and 107's LogService;
    /// 096's DataPipeClient, the QuickLink managers and 106's controllers log through it).
    /// </summary>
    public interface ILogService
    {
        void TypeOfLogService(Type logClass);
        void LogFatal(string message);
        void LogError(string message);
        void LogError(Exception ex);
        /// <summary>
        /// Logs the exception with the failing method's parameter names paired with the given
        /// values, in parameter order.
        /// </summary>
        void LogError(Exception e, MethodBase method, params object[] values);
        void LogWarn(string message);
        void LogInfo(string message);
        void LogDebug(string message);
    }
}
