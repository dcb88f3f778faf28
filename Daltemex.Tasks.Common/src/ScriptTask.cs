/*
 * Wraps a ScriptEvent as one row of a task list, exposing its fields as display strings and
 * raising PropertyChanged so bound grids refresh. TaskPath is fixed at construction and
 * ActiveState is set directly. The Task setter swaps the wrapped event under a lock, compares the
 * old and new events, and raises notifications only for the names that differ. Timing fields read
 * as empty text unless the event is Timed. TryGetValue maps column names to the same strings for
 * TaskComparer, and AsXmlRunCommand packs the path, script and mode into a run request.
 */
namespace Daltemex.Tasks.Common
{
	using Script.RunRequests;
	using System;
	using System.Collections.Generic;
	using System.ComponentModel;
	using System.Globalization;
	using System.Xml.Linq;

	public class ScriptTask : INotifyPropertyChanged
	{
		/// <summary>
		/// Serialises only the Task setter's compare-and-swap; the getters read _scriptEvent
		/// without taking the lock.
		/// </summary>
		private object _scriptUpdateLock = new object();
		private TaskActiveState _activeState;
		private bool? _selected = false;
		private ScriptEvent _scriptEvent;
		private string _taskCurrentStatus;
		public event PropertyChangedEventHandler PropertyChanged;

		/// <summary>
		/// No event is wrapped until Task is set, so until then the display properties give empty
		/// text and RunMode reads Manual.
		/// </summary>
		public ScriptTask(TaskActiveState activeState, string taskPath)
		{
			this.TaskPath = taskPath;
			this.ActiveState = activeState;
			this.Selected = false;
			this.OnPropertyChanged("ActiveState");
			this.OnPropertyChanged("TaskPath");
			this.OnPropertyChanged("TaskCurrentStatus");
		}

		/// <summary>
		/// Changes nothing itself; it lets a caller that altered state behind this object make
		/// bindings re-read these three properties.
		/// </summary>
		public void UpdateScriptTaskActiveState()
		{
			this.OnPropertyChanged("ActiveState");
			this.OnPropertyChanged("TaskPath");
			this.OnPropertyChanged("TaskCurrentStatus");
		}

	    public TaskActiveState ActiveState
		{
			get
			{
				return this._activeState;
			}
			set
			{
				this._activeState = value;
				this.OnPropertyChanged("ActiveState");
			}
		}

		public string AllDay
		{
			get
			{
				// Timing columns show only for Timed events that carry settings; a bool formatted
				// with the invariant culture reads "True" or "False".
				if ((this._scriptEvent != null) && (this._scriptEvent.TimedSettings != null) && (this._scriptEvent.RunMode == ScriptRunMode.Timed))
				{
					return this._scriptEvent.TimedSettings.AllDay.ToString(CultureInfo.InvariantCulture);
				}
				return string.Empty;
			}
		}
		public string Days
		{
			get
			{
				if ((this._scriptEvent != null) && (this._scriptEvent.TimedSettings != null) && (this._scriptEvent.RunMode == ScriptRunMode.Timed))
				{
					return this._scriptEvent.TimedSettings.DaysOfWeek.ToString();
				}
				return string.Empty;
			}
		}
		public string EndTime
		{
			get
			{
				return this.GetEndTimeString(this._scriptEvent);
			}
		}

		public string Interval
		{
			get
			{
				if ((this._scriptEvent != null) && (this._scriptEvent.TimedSettings != null) && (this._scriptEvent.RunMode == ScriptRunMode.Timed))
				{
					// The stored interval is divided by 1000 for display, e.g. 90000 shows as 90.
					var interval = this._scriptEvent.TimedSettings.Interval / 1000;
					return interval.ToString(CultureInfo.InvariantCulture);
				}
				return string.Empty;
			}
		}

		public bool IsManual
		{
			get
			{
				return ((this._scriptEvent != null) && (this._scriptEvent.RunMode == ScriptRunMode.Manual));
			}
		}

		public ScriptRunMode RunMode
		{
			get
			{
				if (this._scriptEvent != null)
				{
					return this._scriptEvent.RunMode;
				}
				// With no event, RunMode reports Manual even though IsManual is false and
				// RunModeString is empty.
				return ScriptRunMode.Manual;
			}
		}

		public string RunModeString
		{
			get
			{
				if (this._scriptEvent != null)
				{
					return this._scriptEvent.RunMode.ToString();
				}
				return string.Empty;
			}
		}
		public string ScriptName
		{
			get
			{
				if (this._scriptEvent != null)
				{
					return this._scriptEvent.ScriptName;
				}
				return string.Empty;
			}
		}

		public string StartTime
		{
			get
			{
				return this.GetStartTimeString(this._scriptEvent);
			}
		}

		public bool? Selected
		{
			get
			{
				return this._selected;
			}
			set
			{
				this._selected = value;
				this.OnPropertyChanged("Selected");
			}
		}

		public ScriptEvent Task
		{
			get
			{
				return this._scriptEvent;
			}
			set
			{
				lock (this._scriptUpdateLock)
				{
					// A null event marks the row Missing, which raises ActiveState before the
					// comparison below.
					if (value == null)
					{
						this._scriptEvent = new ScriptEvent();
						this._scriptEvent.TaskId = "Missing or deleted Task";
						this.ActiveState = TaskActiveState.Missing;
					}
					// The diff must be taken before the swap because it compares the old event
					// with the new one; if either is null, every tracked name is listed.
					// Notifications are raised inside the lock, so handlers run while it is held.
					var propertyChanges = this.GetPropertyChanges(this._scriptEvent, value);
					this._scriptEvent = value;
					foreach (var propertyName in propertyChanges)
					{
						this.OnPropertyChanged(propertyName);
					}
				}
			}
		}
		public string TaskDescription
		{
			get
			{
				if (this._scriptEvent != null)
				{
					return this._scriptEvent.TaskId;
				}
				return string.Empty;
			}
		}
		public string TaskName
		{
			get
			{
				if (!string.IsNullOrEmpty(this.TaskPath))
				{
					// Takes the text after the last '|', e.g. "A|B|Run" gives "Run"; a path
					// without '|' comes back whole, since LastIndexOf gives -1 and -1 + 1 = 0.
					return this.TaskPath.Substring(this.TaskPath.LastIndexOf("|", StringComparison.Ordinal) + 1);
				}
				return string.Empty;
			}
		}
		public string TaskPath { get; private set; }


		public string TaskCurrentStatus
		{
			get
			{
				// A stored status stays hidden while no event is wrapped: with _scriptEvent null,
				// the getter returns empty text even after a set.
				if (this._scriptEvent != null)
				{
					return this._taskCurrentStatus;
				}
				return string.Empty;
			}
			set
			{
				this._taskCurrentStatus = value;
				this.OnPropertyChanged("TaskCurrentStatus");
			}
		}

		public string AsXmlRunCommand()
		{
			return this.AsXmlRunCommand(string.Empty);
		}

		/// <summary>
		/// For path "A|B", script "s", mode Timed and change "c" this yields an indented
		/// &lt;runscript&gt; holding &lt;script taskpath="A|B" path="s" runMode="Timed" change="c"
		/// /&gt;. XAttribute rejects null values, so TaskPath and the event's ScriptName must be
		/// non-null.
		/// </summary>
		public string AsXmlRunCommand(string cellLocatorChange)
		{
			var content = new XElement("runscript");
			var element = new XElement("script", new XAttribute("taskpath", this.TaskPath), new XAttribute("path", this.ScriptName), new XAttribute("runMode", this.RunModeString));
			if (!string.IsNullOrEmpty(cellLocatorChange))
			{
				element.Add(new XAttribute("change", cellLocatorChange));
			}
			content.Add(element);
			return content.ToString();
		}

		public bool TryGetValue(string itemToFind, out string value)
		{
			// Names match case-sensitively and mirror the property names. A name without a case
			// here, TaskCurrentStatus among them, returns false with a null value, which
			// TaskComparer treats as empty text.
			switch (itemToFind)
			{
			case "ActiveState":
				value = this.ActiveState.ToString();
				break;

			case "ScriptName":
				value = this.ScriptName;
				break;

			case "RunMode":
				value = this.RunModeString;
				break;

			case "TaskDescription":
				value = this.TaskDescription;
				break;

			case "TaskName":
				value = this.TaskName;
				break;

			case "TaskPath":
				value = this.TaskPath;
				break;

			case "Interval":
				value = this.Interval;
				break;

			case "AllDay":
				value = this.AllDay;
				break;

			case "StartTime":
				value = this.StartTime;
				break;

			case "EndTime":
				value = this.EndTime;
				break;

			case "Days":
				value = this.Days;
				break;

			case "Selected":
				// A null Selected formats as empty text; otherwise the result is "True" or
				// "False".
				value = this.Selected.ToString();
				break;

			default:
				value = null;
				return false;
			}
			return true;
		}

		protected void OnPropertyChanged(string propertyName)
		{
			if (this.PropertyChanged != null)
			{
				this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
			}
		}

		private string GetEndTimeString(ScriptEvent scriptEvent)
		{
			if (((scriptEvent != null) && (scriptEvent.TimedSettings != null)) && ((scriptEvent.RunMode == ScriptRunMode.Timed) && !scriptEvent.TimedSettings.AllDay))
			{
				// Uses the "g" standard format of the current culture; the result is empty for
				// all-day or non-Timed events.
				return scriptEvent.TimedSettings.EndTime.ToString("g");
			}
			return string.Empty;
		}

		/// <summary>
		/// Returns the names whose displayed values may differ. A RunMode change lists every timing
		/// name, because those show only for Timed events, and names can repeat, so one
		/// notification may be raised twice. When both events are non-null, both must carry
		/// TimedSettings and DaysOfWeek, because these are read without null checks.
		/// </summary>
		private List<string> GetPropertyChanges(ScriptEvent originalScript, ScriptEvent updatedScript)
		{
			var changedProperties = new List<string>();
			if (((originalScript == null) || (updatedScript == null)) || (originalScript.IsActive != updatedScript.IsActive))
			{
				changedProperties.Add("IsActive");
			}
			if (((originalScript == null) || (updatedScript == null)) || (originalScript.RunMode != updatedScript.RunMode))
			{
				changedProperties.Add("RunMode");
				changedProperties.Add("RunModeString");
				changedProperties.Add("Days");
				changedProperties.Add("AllDay");
				changedProperties.Add("EndTime");
				changedProperties.Add("Interval");
				changedProperties.Add("StartTime");
				changedProperties.Add("Days");
				changedProperties.Add("Selected");
			}
			if (((originalScript == null) || (updatedScript == null)) || (originalScript.ScriptName != updatedScript.ScriptName))
			{
				changedProperties.Add("ScriptName");
			}
			if (((originalScript == null) || (updatedScript == null)) || (originalScript.TaskId != updatedScript.TaskId))
			{
				changedProperties.Add("TaskId");
			}
			if (((originalScript == null) || (updatedScript == null)) || (originalScript.TimedSettings.AllDay != updatedScript.TimedSettings.AllDay))
			{
				changedProperties.Add("AllDay");
			}
			if (((originalScript == null) || (updatedScript == null)) || (originalScript.TimedSettings.EndTime != updatedScript.TimedSettings.EndTime))
			{
				changedProperties.Add("EndTime");
			}
			if (((originalScript == null) || (updatedScript == null)) || (originalScript.TimedSettings.Interval != updatedScript.TimedSettings.Interval))
			{
				changedProperties.Add("Interval");
			}
			if (((originalScript == null) || (updatedScript == null)) || (originalScript.TimedSettings.StartTime != updatedScript.TimedSettings.StartTime))
			{
				changedProperties.Add("StartTime");
			}
			// Days is listed when either event is null or any of the seven weekday flags differs.
			if ((((((originalScript == null) || (updatedScript == null)) || (originalScript.TimedSettings.DaysOfWeek.Monday != updatedScript.TimedSettings.DaysOfWeek.Monday)) || ((originalScript.TimedSettings.DaysOfWeek.Tuesday != updatedScript.TimedSettings.DaysOfWeek.Tuesday) || (originalScript.TimedSettings.DaysOfWeek.Wednesday != updatedScript.TimedSettings.DaysOfWeek.Wednesday))) || (((originalScript.TimedSettings.DaysOfWeek.Thursday != updatedScript.TimedSettings.DaysOfWeek.Thursday) || (originalScript.TimedSettings.DaysOfWeek.Friday != updatedScript.TimedSettings.DaysOfWeek.Friday)) || (originalScript.TimedSettings.DaysOfWeek.Saturday != updatedScript.TimedSettings.DaysOfWeek.Saturday))) || (originalScript.TimedSettings.DaysOfWeek.Sunday != updatedScript.TimedSettings.DaysOfWeek.Sunday))
			{
				changedProperties.Add("Days");
			}
			return changedProperties;
		}

		private string GetStartTimeString(ScriptEvent scriptEvent)
		{
			if (((scriptEvent != null) && (scriptEvent.TimedSettings != null)) && ((scriptEvent.RunMode == ScriptRunMode.Timed) && !scriptEvent.TimedSettings.AllDay))
			{
				return scriptEvent.TimedSettings.StartTime.ToString("g");
			}
			return string.Empty;
		}
	}
}
