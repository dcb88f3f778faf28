/*
 * Checks how ScriptTaskItem holds a task definition and its script. DetermineTaskDefinitionChanges
 * compares a new definition with the current one and reports one result. A run-mode change
 * outranks a script-locator change, which outranks any other difference, and a definition that
 * cannot be parsed is reported as such. TaskCanRun is true only once a valid definition and its
 * script have both been set. The task id always comes from the constructor, never from the XML.
 */
using Xunit;

namespace Daltemex.ScriptClientExtension.Tests
{
    public class ScriptTaskItemTests
    {
        /// <summary>
        /// Builds task XML with a script locator, a run mode and an optional description, which
        /// defaults to empty.
        /// </summary>
        private static string Task(string script, string mode, string description = "")
        {
            return "<ScriptEvent><ScriptName>" + script + "</ScriptName><RunMode>" + mode + "</RunMode><Description>" + description + "</Description></ScriptEvent>";
        }

        [Fact]
        public void DefinitionChanges_ModeBeforeScriptBeforeOther()
        {
            var item = new ScriptTaskItem("||Data|Tasks|T");
            item.SetTaskXml(Task("||Data|S", "Timed"));
            item.SetScriptXml("<ScriptItem><Script>pass</Script></ScriptItem>");
            Assert.True(item.TaskCanRun);

            // Both the run mode and the script change here, and only RunModeChanged is reported.
            Assert.Equal(TaskChanges.RunModeChanged, item.DetermineTaskDefinitionChanges(Task("||Data|Other", "ValueChanged")));
            Assert.Equal(TaskChanges.ScriptLocatorChanged, item.DetermineTaskDefinitionChanges(Task("||Data|Other", "Timed")));
            // Only the description differs, which is reported as Other.
            Assert.Equal(TaskChanges.Other, item.DetermineTaskDefinitionChanges(Task("||Data|S", "Timed", "new")));
            Assert.Equal(TaskChanges.None, item.DetermineTaskDefinitionChanges(Task("||Data|S", "Timed")));
            // An unknown run mode cannot be parsed. Comparing it is reported as
            // CouldNotParseTaskDefinition instead of throwing.
            Assert.Equal(TaskChanges.CouldNotParseTaskDefinition, item.DetermineTaskDefinitionChanges("<ScriptEvent><RunMode>Never</RunMode></ScriptEvent>"));

            item.SetTaskXml(Task("||Data|Other", "Timed"));
            // Taking a definition that points at another script drops the loaded script, so the
            // task cannot run until that script is set.
            Assert.False(item.TaskCanRun);
            Assert.Equal("||Data|Tasks|T", item.ScriptEvent.TaskId);
        }

        [Fact]
        public void AValidDefinition_AfterAnUnparsableOne_IsTaken()
        {
            var item = new ScriptTaskItem("||Data|Tasks|T");
            // An unparsable definition leaves the item unable to run.
            item.SetTaskXml("<ScriptEvent><RunMode>Never</RunMode></ScriptEvent>");
            Assert.False(item.TaskCanRun);

            // Compared with an unparsable current definition, a valid one counts as a
            // script-locator change rather than a parse failure.
            Assert.Equal(TaskChanges.ScriptLocatorChanged, item.DetermineTaskDefinitionChanges(Task("||Data|S", "Timed")));
            item.SetTaskXml(Task("||Data|S", "Timed"));
            item.SetScriptXml("<ScriptItem><Script>pass</Script></ScriptItem>");

            Assert.True(item.TaskCanRun);
            Assert.Equal("||Data|S", item.ScriptEvent.ScriptName);
            Assert.Equal("||Data|Tasks|T", item.ScriptEvent.TaskId);
        }
    }
}
