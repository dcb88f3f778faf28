namespace Daltemex.Script.Editor.Module
{
	using System;
	using System.IO;
	using System.Security.Permissions;
	
	/// <summary>
	/// Provides enumeration functionality for Global Assembly Cache assemblies.
	/// </summary>
	public class GacAssemblyEnumerator : AssemblyEnumerator
	{
		/// <summary>
  	/// Gets the root directory path where enumeration should start.
  	/// </summary>
  	/// <value>Returns the root directory path where enumeration should start.</value>
  	protected override string RootPath 
  	{ 
  		get 
  		{
				// Built on first use and cached; empty marks it as not yet computed.
				if (string.IsNullOrEmpty(_RootPath))
  			{
					// Get assembly cache path
					string path = Environment.GetEnvironmentVariable("SystemRoot");
					// Uses windir when SystemRoot is unset or empty.
					if (string.IsNullOrEmpty(path))
						path = Environment.GetEnvironmentVariable("windir");
	
					// For example C:\Windows becomes C:\Windows\assembly\GAC.
					_RootPath = Path.Combine(path, @"assembly\GAC");
				}
				
				return _RootPath;
			}
		}
  	private string _RootPath = string.Empty;
	}
}
