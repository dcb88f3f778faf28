namespace Daltemex.Tasks.Common
{
	using System.CodeDom.Compiler;
	using System.ComponentModel;
	using System.Diagnostics;
	using System.Globalization;
	using System.Resources;
	using System.Runtime.CompilerServices;

	[GeneratedCode("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0"), DebuggerNonUserCode]
	internal class TaskResources
	{
		private static CultureInfo resourceCulture;
		private static ResourceManager resourceMan;

		internal TaskResources()
		{
		}

		[EditorBrowsable(EditorBrowsableState.Advanced)]
		internal static CultureInfo Culture
		{
			get
			{
				return resourceCulture;
			}
			set
			{
				resourceCulture = value;
			}
		}

		internal static string MultipleSelected
		{
			get
			{
				return ResourceManager.GetString("MultipleSelected", resourceCulture);
			}
		}

		[EditorBrowsable(EditorBrowsableState.Advanced)]
		internal static ResourceManager ResourceManager
		{
			get
			{
				if (object.ReferenceEquals(resourceMan, null))
				{
					var manager = new ResourceManager("Daltemex.Tasks.Common.TaskResources", typeof(TaskResources).Assembly);
					resourceMan = manager;
				}
				return resourceMan;
			}
		}

		internal static string TaskColumnsEnum_ActiveState
		{
			get
			{
				return ResourceManager.GetString("TaskColumnsEnum_ActiveState", resourceCulture);
			}
		}

		internal static string TaskColumnsEnum_AllDay
		{
			get
			{
				return ResourceManager.GetString("TaskColumnsEnum_AllDay", resourceCulture);
			}
		}

		internal static string TaskColumnsEnum_Days
		{
			get
			{
				return ResourceManager.GetString("TaskColumnsEnum_Days", resourceCulture);
			}
		}

		internal static string TaskColumnsEnum_EndTime
		{
			get
			{
				return ResourceManager.GetString("TaskColumnsEnum_EndTime", resourceCulture);
			}
		}

		internal static string TaskColumnsEnum_Interval
		{
			get
			{
				return ResourceManager.GetString("TaskColumnsEnum_Interval", resourceCulture);
			}
		}

		internal static string TaskColumnsEnum_RunMode
		{
			get
			{
				return ResourceManager.GetString("TaskColumnsEnum_RunMode", resourceCulture);
			}
		}

		internal static string TaskColumnsEnum_ScriptName
		{
			get
			{
				return ResourceManager.GetString("TaskColumnsEnum_ScriptName", resourceCulture);
			}
		}

		internal static string TaskColumnsEnum_StartTime
		{
			get
			{
				return ResourceManager.GetString("TaskColumnsEnum_StartTime", resourceCulture);
			}
		}

		internal static string TaskColumnsEnum_TaskCurrentStatus
		{
			get
			{
				return ResourceManager.GetString("TaskColumnsEnum_TaskCurrentStatus", resourceCulture);
			}
		}

		internal static string TaskColumnsEnum_TaskName
		{
			get
			{
				return ResourceManager.GetString("TaskColumnsEnum_TaskName", resourceCulture);
			}
		}

		internal static string TaskColumnsEnum_TaskPath
		{
			get
			{
				return ResourceManager.GetString("TaskColumnsEnum_TaskPath", resourceCulture);
			}
		}
	}
}
