/*
 * Event data for a module update change, built from a bare name, a data item or a module info. The
 * last two constructors copy the source's Name into Name, so passing a null source throws
 * NullReferenceException.
 */
using System;
using Daltemex.Studio.Services;
using Daltemex.Data;
namespace Daltemex.Studio.ModuleUpdate
{
	public class ModuleUpdaterEventArgs : EventArgs
	{		
		public ModuleUpdaterChange Change { get; set; }
		public BackboneDataItem DataItem { get; set; }
		public ModuleInfo ModuleInfo { get; set; }
		public String Name { get; set; }

		public ModuleUpdaterEventArgs()
		{
		}
		public ModuleUpdaterEventArgs(string name, ModuleUpdaterChange change)
		{
			Name = name;
			Change = change;
		}

		public ModuleUpdaterEventArgs(BackboneDataItem dataItem, ModuleUpdaterChange change)
		{
			DataItem = dataItem;
			Change = change;
			Name = dataItem.Name;
		}

		public ModuleUpdaterEventArgs(ModuleInfo moduleInfo, ModuleUpdaterChange change)
		{
			ModuleInfo = moduleInfo;
			Change = change;
			Name = moduleInfo.Name;
		}
	}
}
