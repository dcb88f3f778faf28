namespace QuaneniaSoftware.Windows.Controls.Editors.Primitives.RegularExpressions;
using System;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.Serialization;
using System.Security.Permissions;

/// <summary>
/// The exception that is thrown when a regular expression pattern is not supported.
/// </summary>
[Serializable()]
[SuppressMessage("Microsoft.Design", "CA1058:TypesShouldNotExtendCertainBaseTypes")]
public class InvalidRegexPatternException : ApplicationException {
	/// <summary>
	/// Initializes a new instance of the <see cref="InvalidRegexPatternException"/> class.
	/// </summary>
	public InvalidRegexPatternException() : base() { }
	/// <summary>
	/// Initializes a new instance of the <see cref="InvalidRegexPatternException"/> class.
	/// </summary>
	/// <param name="message">The message that describes the error.</param>
	public InvalidRegexPatternException(string message) : base(message) { }
	/// <summary>
	/// Initializes a new instance of the <see cref="InvalidRegexPatternException"/> class.
	/// </summary>
	/// <param name="message">The message that describes the error.</param>
	/// <param name="innerException">The exception that is the cause of the current exception, or <see langword="null"/> if no inner exception is specified.</param>
	public InvalidRegexPatternException(string message, Exception innerException) : base(message, innerException) { }
	/// <summary>
	/// Initializes a new instance of the <see cref="InvalidRegexPatternException"/> class.
	/// </summary>
	/// <param name="info">The <see cref="SerializationInfo"/> that holds the serialized object data about the exception being thrown.</param>
	/// <param name="context">The <see cref="StreamingContext"/> that contains contextual information about the source or destination.</param>
	protected InvalidRegexPatternException(SerializationInfo info, StreamingContext context) : base(info, context) {
	}
}
