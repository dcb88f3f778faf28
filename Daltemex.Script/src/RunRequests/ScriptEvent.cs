/*
 * ScriptEvent holds a task's definition, and its three collections are owned by the instance and
 * never replaced, so copying moves their contents through CopyTo. ScriptEventProcessor parses task
 * XML into a fresh ScriptEvent and only then copies the result onto the target. As a result, a
 * parse failure leaves the target unchanged, and an element missing from the XML resets that value
 * to its default instead of keeping the target's old one. GetXml writes the same form back, and
 * Read accepts each timed setting either as an attribute or as a child element.
 */
using System;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Linq;
using System.Xml.Linq;
using Daltemex.Script.Common;

namespace Daltemex.Script.RunRequests
{
    /// <summary>
    /// A script task: which script runs (ScriptName, the script item's path), when (RunMode,
    /// TimedSettings, WatchedLocators) and whether it is active. Its stored form is the XML
    /// ScriptEventProcessor reads.
    /// </summary>
    public class ScriptEvent : ICloneable
    {
        /// <summary>
        /// These are readonly and get-only, so callers edit their contents in place. CopyTo copies
        /// contents into the target's own instances rather than sharing the objects.
        /// </summary>
        private readonly ScriptTimedSettings _TimedSettings = new ScriptTimedSettings();
        private readonly LocatorCollection _WatchedLocators = new LocatorCollection();
        private readonly ObservableCollection<string> _IgnoreValues = new ObservableCollection<string>();

        public ScriptEvent()
        {
            // These are also the values a task takes when its XML has no RunMode or IsActive
            // element.
            IsActive = true;
            RunMode = ScriptRunMode.Manual;
        }

        /// <summary>The id of the task (its item's path, or an id the engine gives).</summary>
        public string TaskId { get; set; }

        public string ScriptName { get; set; }

        public ScriptRunMode RunMode { get; set; }

        public bool IsActive { get; set; }

        public string Description { get; set; }

        public ScriptTimedSettings TimedSettings
        {
            get { return _TimedSettings; }
        }

        /// <summary>The items and cells whose changes start a ValueChanged task.</summary>
        public LocatorCollection WatchedLocators
        {
            get { return _WatchedLocators; }
        }

        /// <summary>Values of a watched item that do not start a ValueChanged task (the task dialog edits them).</summary>
        public ObservableCollection<string> IgnoreValues
        {
            get { return _IgnoreValues; }
        }

        /// <summary>When the task was first saved and last changed, and by whom (the task dialog stamps them).</summary>
        public string CreatedDateTime { get; set; }

        public string LastModifiedDateTime { get; set; }

        public string ModifiedBy { get; set; }

        /// <summary>A copy of the whole task, its TaskId too, that can be edited apart from it.</summary>
        public object Clone()
        {
            // Goes through the static CopyTo, which, unlike the instance overload, also copies
            // TaskId.
            var copy = new ScriptEvent();
            CopyTo(this, copy);
            return copy;
        }

        /// <summary>Copies the definition into the target; the target keeps its TaskId.</summary>
        public void CopyTo(ScriptEvent target)
        {
            if (target == null)
            {
                throw new ArgumentNullException("target");
            }
            // TaskId is not touched here, so RefreshScriptTask can update a task without changing
            // its id.
            target.ScriptName = ScriptName;
            target.RunMode = RunMode;
            target.IsActive = IsActive;
            target.Description = Description;
            // The target's TimedSettings cannot be replaced, so its values are copied one by one.
            // Each DaysOfWeek flag raises PropertyChanged only if it differs from the target's
            // current value.
            var timed = target.TimedSettings;
            timed.Interval = TimedSettings.Interval;
            timed.AllDay = TimedSettings.AllDay;
            timed.StartTime = TimedSettings.StartTime;
            timed.EndTime = TimedSettings.EndTime;
            timed.DaysOfWeek.Monday = TimedSettings.DaysOfWeek.Monday;
            timed.DaysOfWeek.Tuesday = TimedSettings.DaysOfWeek.Tuesday;
            timed.DaysOfWeek.Wednesday = TimedSettings.DaysOfWeek.Wednesday;
            timed.DaysOfWeek.Thursday = TimedSettings.DaysOfWeek.Thursday;
            timed.DaysOfWeek.Friday = TimedSettings.DaysOfWeek.Friday;
            timed.DaysOfWeek.Saturday = TimedSettings.DaysOfWeek.Saturday;
            timed.DaysOfWeek.Sunday = TimedSettings.DaysOfWeek.Sunday;
            // After Clear and Add, the target holds exactly the source's locators, in order. These
            // are the same Locator objects, added without being cloned.
            target.WatchedLocators.Clear();
            foreach (var locator in WatchedLocators)
            {
                target.WatchedLocators.Add(locator);
            }
            // Cleared first, so the target's own ignore values do not survive. Empty strings and
            // duplicates are copied as they are.
            target.IgnoreValues.Clear();
            foreach (var value in IgnoreValues)
            {
                target.IgnoreValues.Add(value);
            }
            target.CreatedDateTime = CreatedDateTime;
            target.LastModifiedDateTime = LastModifiedDateTime;
            target.ModifiedBy = ModifiedBy;
        }

        /// <summary>Copies the whole task, its TaskId too.</summary>
        public static void CopyTo(ScriptEvent source, ScriptEvent target)
        {
            // Copies the definition first and TaskId afterwards, so the target ends up a full
            // copy.
            source.CopyTo(target);
            target.TaskId = source.TaskId;
        }
    }

    /// <summary>
    /// Reads the task XML the data server keeps in a script task item:
    /// <code>
    /// &lt;ScriptEvent&gt;
    ///   &lt;ScriptName&gt;||Data|Scripts|Copy&lt;/ScriptName&gt;
    ///   &lt;RunMode&gt;Timed&lt;/RunMode&gt;           (a ScriptRunMode name)
    ///   &lt;IsActive&gt;true&lt;/IsActive&gt;
    ///   &lt;Description/&gt;
    ///   &lt;TimedSettings Interval="60000" AllDay="true" StartTime="00:00:00" EndTime="23:59:59"
    ///        Monday="true" ... Sunday="true"/&gt;
    ///   &lt;WatchedLocators&gt;&lt;WatchedLocator&gt;||Data|Sheet!A1&lt;/WatchedLocator&gt;&lt;/WatchedLocators&gt;
    ///   &lt;IgnoreValues&gt;&lt;IgnoreValue&gt;0&lt;/IgnoreValue&gt;&lt;/IgnoreValues&gt;
    ///   &lt;CreatedDateTime/&gt; &lt;LastModifiedDateTime/&gt; &lt;ModifiedBy/&gt;
    /// &lt;/ScriptEvent&gt;
    /// </code>
    /// Missing elements keep their defaults (active, Manual, every day all day every minute).
    /// </summary>
    public static class ScriptEventProcessor
    {
        /// <exception cref="System.Xml.XmlException">The text is not XML.</exception>
        /// <exception cref="FormatException">A value is not of its kind (run mode, flag, time).</exception>
        public static ScriptEvent GetScriptTask(string taskId, string contents)
        {
            // The id comes from the caller, not from the XML, which carries no TaskId element.
            var task = new ScriptEvent { TaskId = taskId };
            RefreshScriptTask(contents, task);
            return task;
        }

        public static void RefreshScriptTask(string contents, ScriptEvent task)
        {
            // If the text is not XML, Parse throws before anything is read, so the task keeps its
            // old values.
            var root = XElement.Parse(contents);
            // Parsing fills a fresh instance, so a FormatException partway through leaves the task
            // unchanged. Only the final CopyTo writes to the task.
            var parsed = new ScriptEvent();
            parsed.ScriptName = (string)root.Element("ScriptName");
            parsed.Description = (string)root.Element("Description");
            var runMode = (string)root.Element("RunMode");
            if (!string.IsNullOrWhiteSpace(runMode))
            {
                ScriptRunMode mode;
                // TryParse ignores case, so " timed " trimmed becomes Timed. It also accepts
                // numeric text such as "99", which IsDefined then rejects unless a member has that
                // value, so the method throws FormatException.
                if (!Enum.TryParse(runMode.Trim(), true, out mode) || !Enum.IsDefined(typeof(ScriptRunMode), mode))
                {
                    throw new FormatException("'" + runMode + "' is not a run mode.");
                }
                parsed.RunMode = mode;
            }
            var isActive = (string)root.Element("IsActive");
            if (!string.IsNullOrWhiteSpace(isActive))
            {
                // bool.Parse accepts "true" or "false" in any case. Other text, such as "yes" or
                // "1", throws FormatException.
                parsed.IsActive = bool.Parse(isActive.Trim());
            }
            var timed = root.Element("TimedSettings");
            if (timed != null)
            {
                var settings = parsed.TimedSettings;
                // Each fallback is the fresh instance's default, so an attribute that is absent or
                // blank keeps that default. An unreadable value throws.
                settings.Interval = ReadInt(timed, "Interval", settings.Interval);
                settings.AllDay = ReadBool(timed, "AllDay", settings.AllDay);
                settings.StartTime = ReadTime(timed, "StartTime", settings.StartTime);
                settings.EndTime = ReadTime(timed, "EndTime", settings.EndTime);
                var days = settings.DaysOfWeek;
                days.Monday = ReadBool(timed, "Monday", days.Monday);
                days.Tuesday = ReadBool(timed, "Tuesday", days.Tuesday);
                days.Wednesday = ReadBool(timed, "Wednesday", days.Wednesday);
                days.Thursday = ReadBool(timed, "Thursday", days.Thursday);
                days.Friday = ReadBool(timed, "Friday", days.Friday);
                days.Saturday = ReadBool(timed, "Saturday", days.Saturday);
                days.Sunday = ReadBool(timed, "Sunday", days.Sunday);
            }
            var watched = root.Element("WatchedLocators");
            if (watched != null)
            {
                // Blank locators are skipped, and the others are trimmed, so "  ||Data|Sheet!A1 "
                // is stored as "||Data|Sheet!A1".
                foreach (var locator in watched.Elements("WatchedLocator").Select(e => e.Value.Trim()).Where(v => v.Length > 0))
                {
                    parsed.WatchedLocators.Add(new Locator(locator));
                }
            }
            var ignored = root.Element("IgnoreValues");
            if (ignored != null)
            {
                foreach (var value in ignored.Elements("IgnoreValue"))
                {
                    // Unlike locators, ignore values are kept untrimmed, and empty ones are kept
                    // too, so an empty IgnoreValue element adds "".
                    parsed.IgnoreValues.Add(value.Value);
                }
            }
            // A missing element gives null, and GetXml omits null values, so an absent stamp stays
            // absent after a round trip.
            parsed.CreatedDateTime = (string)root.Element("CreatedDateTime");
            parsed.LastModifiedDateTime = (string)root.Element("LastModifiedDateTime");
            parsed.ModifiedBy = (string)root.Element("ModifiedBy");
            parsed.CopyTo(task);
        }

        /// <summary>The task's stored form (the XML GetScriptTask reads); empty for no task.</summary>
        public static string GetXml(ScriptEvent task)
        {
            // Returns an empty string rather than throwing for a null task.
            if (task == null)
            {
                return string.Empty;
            }
            var timed = task.TimedSettings;
            var days = timed.DaysOfWeek;
            // Every element and timed attribute is always written, with null text written as
            // empty. A null ScriptName is therefore read back as "" rather than null.
            var root = new XElement("ScriptEvent",
                new XElement("ScriptName", task.ScriptName ?? string.Empty),
                new XElement("RunMode", task.RunMode.ToString()),
                new XElement("IsActive", task.IsActive ? "true" : "false"),
                new XElement("Description", task.Description ?? string.Empty),
                new XElement("TimedSettings",
                    new XAttribute("Interval", timed.Interval.ToString(CultureInfo.InvariantCulture)),
                    new XAttribute("AllDay", Text(timed.AllDay)),
                    new XAttribute("StartTime", timed.StartTime.ToString("c", CultureInfo.InvariantCulture)),
                    new XAttribute("EndTime", timed.EndTime.ToString("c", CultureInfo.InvariantCulture)),
                    new XAttribute("Monday", Text(days.Monday)),
                    new XAttribute("Tuesday", Text(days.Tuesday)),
                    new XAttribute("Wednesday", Text(days.Wednesday)),
                    new XAttribute("Thursday", Text(days.Thursday)),
                    new XAttribute("Friday", Text(days.Friday)),
                    new XAttribute("Saturday", Text(days.Saturday)),
                    new XAttribute("Sunday", Text(days.Sunday))),
                new XElement("WatchedLocators", task.WatchedLocators.Select(l => new XElement("WatchedLocator", l.Path))),
                new XElement("IgnoreValues", task.IgnoreValues.Select(v => new XElement("IgnoreValue", v))));
            // The three stamps are written only when set, unlike ScriptName and Description.
            if (task.CreatedDateTime != null)
            {
                root.Add(new XElement("CreatedDateTime", task.CreatedDateTime));
            }
            if (task.LastModifiedDateTime != null)
            {
                root.Add(new XElement("LastModifiedDateTime", task.LastModifiedDateTime));
            }
            if (task.ModifiedBy != null)
            {
                root.Add(new XElement("ModifiedBy", task.ModifiedBy));
            }
            return root.ToString();
        }

        /// <summary>
        /// Writes lowercase, which matches the stored form. bool.Parse reads either case back.
        /// </summary>
        private static string Text(bool value)
        {
            return value ? "true" : "false";
        }

        private static string Read(XElement element, string name)
        {
            // An attribute takes precedence over a child element of the same name. Whitespace-only
            // text counts as absent, so Interval=" " falls back to the default.
            var text = (string)element.Attribute(name) ?? (string)element.Element(name);
            return string.IsNullOrWhiteSpace(text) ? null : text.Trim();
        }

        private static int ReadInt(XElement element, string name, int fallback)
        {
            var text = Read(element, name);
            // NumberStyles.Integer allows surrounding whitespace and a leading sign but no group
            // separators. "60,000" throws FormatException, and a value beyond the int range throws
            // OverflowException.
            return text == null ? fallback : int.Parse(text, NumberStyles.Integer, CultureInfo.InvariantCulture);
        }

        private static bool ReadBool(XElement element, string name, bool fallback)
        {
            var text = Read(element, name);
            return text == null ? fallback : bool.Parse(text);
        }

        private static TimeSpan ReadTime(XElement element, string name, TimeSpan fallback)
        {
            var text = Read(element, name);
            // Parsed with the invariant culture, so "1.02:00:00" reads as one day and two hours.
            // Text that is not a time span throws instead of falling back.
            return text == null ? fallback : TimeSpan.Parse(text, CultureInfo.InvariantCulture);
        }
    }
}
