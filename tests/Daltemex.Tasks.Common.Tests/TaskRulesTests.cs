/*
 * Checks three task rules without a data server: the XML run command built by
 * ScriptTask.AsXmlRunCommand, how DataServerScriptTasksHelper.LoadGlobalTaskListFromXml parses and
 * rejects lists, and TaskComparer ordering by the property named in its dictionary.
 */
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Xml.Linq;
using Daltemex.Script.RunRequests;
using Xunit;

namespace Daltemex.Tasks.Common.Tests
{
    public class TaskRulesTests
    {
        [Fact]
        public void TheRunCommandNamesTheTaskItsScriptAndRunMode_AndTheChangedItemWhenGiven()
        {
            var task = new ScriptTask(TaskActiveState.True, "||Data|Tasks|Clock sync")
            {
                Task = new ScriptEvent { ScriptName = "||Data|Scripts|Clock", RunMode = ScriptRunMode.Timed }
            };

            // The command parses as XML with a script child whose attributes carry the task path,
            // the script path and the run mode; a change attribute appears only when an item path
            // is passed.
            var script = XElement.Parse(task.AsXmlRunCommand()).Element("script");
            Assert.Equal("||Data|Tasks|Clock sync", (string)script.Attribute("taskpath"));
            Assert.Equal("||Data|Scripts|Clock", (string)script.Attribute("path"));
            // runMode holds the enum member's name, so Enum.Parse gives back the same value.
            Assert.Equal(ScriptRunMode.Timed, (ScriptRunMode)System.Enum.Parse(typeof(ScriptRunMode), (string)script.Attribute("runMode")));
            Assert.Null(script.Attribute("change"));

            var changed = XElement.Parse(task.AsXmlRunCommand("||Data|Sources|DataPipe|Sheet 1!A1")).Element("script");
            Assert.Equal("||Data|Sources|DataPipe|Sheet 1!A1", (string)changed.Attribute("change"));
        }

        [Fact]
        public void TheGlobalTaskList_NeedsItsRootAndPaths_AndStopsAtARepeatedPath()
        {
            // A root element other than moxieglobaltasks, and text that is not XML, both give an
            // empty result rather than an exception.
            Assert.Empty(DataServerScriptTasksHelper.LoadGlobalTaskListFromXml("<OtherTasks><Tasks><Task Path=\"||A\" Name=\"A\" /></Tasks></OtherTasks>"));
            Assert.Empty(DataServerScriptTasksHelper.LoadGlobalTaskListFromXml("not xml"));

            // Traced: the entry without Path is skipped; "||A" without Name is kept with an empty
            // name; "||B" is kept; "||b" repeats "||B" when case is ignored, and reading stops
            // there, so "||C" is never added. The root also matches in lower case.
            var tasks = DataServerScriptTasksHelper.LoadGlobalTaskListFromXml(
                "<moxieglobaltasks><Tasks><Task Name=\"No path\" /><Task Path=\"||A\" /><Task Path=\"||B\" Name=\"B\" /><Task Path=\"||b\" Name=\"again\" /><Task Path=\"||C\" Name=\"C\" /></Tasks></moxieglobaltasks>");
            Assert.Equal(new[] { "||A", "||B" }, tasks.Keys);
            // Looking up "||a" finds "||A", so keys are compared without regard to case.
            Assert.Equal(string.Empty, tasks["||a"]);
        }

        [Fact]
        public void EachTaskComparerSortsByItsOwnKeys()
        {
            var first = new ScriptTask(TaskActiveState.True, "||Data|Tasks|A") { Task = new ScriptEvent { ScriptName = "||Data|Scripts|Z" } };
            var second = new ScriptTask(TaskActiveState.True, "||Data|Tasks|B") { Task = new ScriptEvent { ScriptName = "||Data|Scripts|Y" } };

            // Each comparer gets one sort key. By path, A comes before B; by script name, Z comes
            // after Y, so the same pair sorts the other way.
            IComparer byPath = new TaskComparer(new Dictionary<string, ListSortDirection?> { { "TaskPath", ListSortDirection.Ascending } });
            IComparer byScript = new TaskComparer(new Dictionary<string, ListSortDirection?> { { "ScriptName", ListSortDirection.Ascending } });

            Assert.True(byPath.Compare(first, second) < 0);
            Assert.True(byScript.Compare(first, second) > 0);
        }
    }
}
