/*
 * Turns exceptions into multi-line text for logs. The AggregateException overload writes a type
 * header and then a numbered section for each inner exception, each built by the Exception
 * overload. That overload writes the type and message, adds the stack trace if the configuration
 * asks for it, and follows the InnerException chain by recursion. The configuration is fixed at
 * construction, and the default one leaves both flags false, so it yields only type and message.
 */
using System;
using System.Text;

namespace Daltemex.Common.Diagnostics.Exceptions
{
	public class ExceptionStringGenerator
	{
		private readonly ExceptionStringGeneratorConfiguration _Configuration;

		public ExceptionStringGenerator()
			: this( new ExceptionStringGeneratorConfiguration() )
		{
		}

		public ExceptionStringGenerator( ExceptionStringGeneratorConfiguration configuration )
		{
			if( configuration == null )
			{
				throw new ArgumentNullException( "configuration" );
			}

			_Configuration = configuration;
		}

		public string GetExceptionString( AggregateException exception )
		{
			if( exception == null )
			{
				throw new ArgumentNullException( "exception" );
			}

			var outputString = new StringBuilder();
			outputString.AppendLine( "Type: " + exception.GetType().Name );

			for( var i = 0; i < exception.InnerExceptions.Count; i++ )
			{
				var thisTask = exception.InnerExceptions[i];

				// Separate each exception string
				outputString.AppendLine();
				// The index is zero-based, so with three inner exceptions the second one gets "---
				// Exception 2 of 3 ---".
				outputString.AppendLine( "--- Exception " + ( i + 1 ) + " of " + exception.InnerExceptions.Count + " ---" );

				// Build and append our exception string
				outputString.AppendLine( GetExceptionString( thisTask ) );
			}

			return outputString.ToString();
		}
		public string GetExceptionString( Exception exception )
		{
			if( exception == null )
			{
				throw new ArgumentNullException( "exception" );
			}

			var outputString = new StringBuilder();
			outputString.AppendLine( "Type: " + exception.GetType().Name );
			outputString.AppendLine( "Message: " + exception.Message );

			if( _Configuration.StackTrace )
			{
				outputString.AppendLine( "Stack Trace: " + exception.StackTrace );
			}

			if( _Configuration.InnerExceptions )
			{
				// Each level of the chain is handled by the recursive call below, so a chain ends
				// with one "Inner Exception: NULL" line at its deepest exception.
				if( exception.InnerException == null )
				{
					outputString.AppendLine( "Inner Exception: NULL" );
				}
				else
				{
					outputString.AppendLine( "--" );
					outputString.AppendLine( "Inner Exception:" );
					// The nested text is itself multi-line, and AppendLine adds a blank line after
					// it.
					outputString.AppendLine( GetExceptionString( exception.InnerException ) );
				}
			}

			return outputString.ToString();
		}
	}
}
