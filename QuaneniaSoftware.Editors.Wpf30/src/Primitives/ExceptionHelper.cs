using System;
using System.Threading;

namespace QuaneniaSoftware.Windows.Controls.Editors.Primitives
{
	/// <summary>
	/// Provides supplemental functionality to exception handling.
	/// </summary>
	internal static partial class ExceptionHelper
	{

		/// <summary>
		/// Determines whether the exception is catastrophic.
		/// </summary>
		/// <param name="exception">The exception to evaluate.</param>
		/// <returns>
		/// <see langword="true"/> if the exception is catastrophic; otherwise, <see langword="false"/>.
		/// </returns>
		public static bool IsCatastrophic(Exception exception)
		{
			return ((exception is OutOfMemoryException) ||
				(exception is ThreadAbortException) ||
				(exception is ExecutionEngineException) ||
				(exception is AppDomainUnloadedException) ||
				(exception is BadImageFormatException) ||
				(exception is CannotUnloadAppDomainException) ||
				(exception is InvalidProgramException));
		}

	}

}
