namespace Daltemex.Script.Editor.Module
{
	using System;
	using System.IO;
	using System.Security.Permissions;
	
	/// <summary>
	/// Provides enumeration functionality for Microsoft .NET Framework assemblies.
	/// </summary>
	/// <remarks>The enumeration is performed from %SystemRoot%\Microsoft.NET\Framework\ assembly cache.</remarks>
	public class FrameworkAssemblyEnumerator : AssemblyEnumerator
	{
		/// <summary>
  	/// Gets the root directory path where enumeration should start.
  	/// </summary>
  	/// <value>Returns the root directory path where enumeration should start.</value>
  	protected override string RootPath 
  	{ 
  		get 
  		{
				// The path is built once and cached; an empty field means not yet computed.
				if (string.IsNullOrEmpty(_RootPath))
				{
  				// Get assembly cache path
					string path = Environment.GetEnvironmentVariable("SystemRoot");
					// Falls back to windir when SystemRoot is unset or empty.
					if (string.IsNullOrEmpty(path))
						path = Environment.GetEnvironmentVariable("windir");
	
					// Combines the Windows folder with the Framework folder, e.g. C:\Windows gives
					// C:\Windows\Microsoft.NET\Framework.
					_RootPath = Path.Combine(path, @"Microsoft.NET\Framework");
				}
				
				return _RootPath;
			}
		}
  	private string _RootPath = string.Empty;
	}
}
