/*
 * Plain data holders describing a module: its name, path, last-modified time, its own file and its
 * other files. The constructor makes sure ModuleFile and Files are never null to start with.
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace Daltemex.Studio.ModuleUpdate
{
	public class ModuleFileInfo
	{
		public string FileName { get; set; }
		public string Path { get; set; }
	}
	public class ModuleInfo
	{
		public List<ModuleFileInfo> Files { get; set; }
		public DateTime LastModified { get; set; }
		public ModuleFileInfo ModuleFile { get; set; }
		public string Name { get; set; }
		public string Path { get; set; }

		public ModuleInfo()
		{
			ModuleFile = new ModuleFileInfo();
			Files = new List<ModuleFileInfo>();
		}
	}
}
