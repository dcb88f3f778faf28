using System;
using System.Security.Permissions;

namespace Daltemex.Script
{
    /// <summary>
    /// Delegate for error information handler
    /// </summary>
    /// <typeparam name="T">Object type to update</typeparam>
    /// <param name="item">Object sender</param>
    /// <returns>Array of error messages</returns>
    public delegate string[] ErrorInfo<in T>(T item);
}
