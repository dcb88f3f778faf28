/*
 * Checks the script editor's work below its windows, one job per test. xUnit builds a new instance
 * for each test and calls Dispose after it, so each test gets its own DataServerFixture and server
 * folder. StartModule returns a connection registered under the module's Guid and name, and only
 * after its local server reports a data server link. The document and throttler tests need no
 * server. The save, append, settings and run tests go through connections. The recovery and
 * assembly-list tests point an environment variable at the fixture's folder and restore it in a
 * finally block.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using Daltemex.Common;
using Daltemex.Data;
using Daltemex.Data.Tests;
using Daltemex.Script.Decorators;
using Daltemex.Script.Execution;
using Daltemex.Script.Execution.Validation;
using QuaneniaSoftware.Text;
using QuaneniaSoftware.Windows.Controls.SyntaxEditor;
using QuaneniaSoftware.Windows.ProductSamples.SyntaxEditorSamples.QuickStart.AdornmentsSquigglesIntro;
using Xunit;

namespace Daltemex.Script.Editor.Module.Tests
{
    /// <summary>
    /// The script editor's jobs as its windows run them, from the classes below the windows: the editor's document and
    /// language with the validator, the data server through Daltemex.Data, the script runner, the recovery files and the
    /// assembly enumerators.
    /// </summary>
    public sealed class ScriptEditorTests : IDisposable
    {
        /// <summary>
        /// Levels are separated by '|' and the path starts at the root '||'. The save tests put
        /// scripts in this folder, and the settings test stores this same path as the last script
        /// path.
        /// </summary>
        private const string ScriptsFolder = "||Data|Workspaces|Workspace 1|Draft|Scripting|Scripts";
        /// <summary>
        /// Created again for every test, because xUnit builds the class once per test; Dispose
        /// below tears it down.
        /// </summary>
        private readonly DataServerFixture _Fixture = new DataServerFixture();

        public void Dispose()
        {
            _Fixture.Dispose();
        }

        /// <summary>A connection of the module's running local server (the base starts it as "Script Editor").</summary>
        private BackboneConnection StartModule()
        {
            // The Guid, name and version identify the module's application, so its local server
            // starts under "Script Editor".
            var connection = _Fixture.Connect(new Guid("B703F490-0535-4ca8-A1CA-BBCF58A4AB29"), "Script Editor", new Version(1, 0));
            // Connect can return before the data server link is up; waiting here means every
            // caller starts with a connected module.
            DataServerFixture.WaitFor(() => _Fixture.On(() => connection.LocalServer.IsDataServerConnected));
            return connection;
        }

        [Fact]
        public void TheEditorsCheckNamesTheLineOfTheError_AndCommentingThatLineOutClearsIt()
        {
            // The editor's document with the language ScriptEditorControl sets.
            var document = new EditorDocument { Language = new CustomSyntaxLanguage() };
            // Three lines, of which only the second, "y = = 2", has a syntax error.
            document.SetText("x = 1\ny = = 2\nprint(x)\n");

            // Takes the first message of type Error; other message types that the validator may
            // return are skipped.
            var error = IronPythonScriptValidator.GetAllErrors(document.CurrentSnapshot.Text).First(m => m.Type == ValidationMessageType.Error);
            // The grid counts lines from 1; the editor selects line StartLine - 1 of its snapshot.
            var line = document.CurrentSnapshot.Lines[error.StartLine - 1];
            Assert.Equal("y = = 2", line.Text);

            // The Comment command: the language's line commenter over the selected line.
            Assert.True(document.Language.GetService<ILineCommenter>().Comment(line.SnapshotRange, new TextChangeOptions()));
            // The commenter puts '#' in front of the line, so the same index now reads "#y = = 2".
            Assert.Equal("#y = = 2", document.CurrentSnapshot.Lines[error.StartLine - 1].Text);
            // Empty means the whole script yields no message of any type, not just no error.
            Assert.Empty(IronPythonScriptValidator.GetAllErrors(document.CurrentSnapshot.Text));
        }

        [Fact]
        public void AScriptIsSavedAsANewItemOfItsFolder_SavedAgainOverIt_AndOpenedByAnotherStudio()
        {
            var editor = StartModule();
            // The item name "Counter" appended to the scripts folder path.
            var path = ScriptsFolder + "|Counter";
            var script = new ScriptItem { Script = "x = 1\n", Description = "Counts" };

            // Save As to the data server (SaveAsToBackbone): a new script item in the folder of that full path.
            var saved = _Fixture.On(() =>
            {
                editor.EnsureFullPath(ScriptsFolder);
                // A default Guid shows that nothing exists at the path yet, so the save below
                // makes a new item.
                Assert.Equal(default(Guid), editor.ResolvePointer(path).Guid);
                var folder = editor.FindFolders(f => f.Pointer.FullPath == ScriptsFolder)[0];
                // The item's value is the ScriptItem serialized to XML, and its type marks it as a
                // script.
                var item = new BackboneDataItem("Counter", ScriptItemProcessor.GetXml(script), BackboneDataType.ScriptDataType);
                item.SystemMetadata.Add("Extension", new MetaDataField("Extension", MainContentControl.ScriptExtension));
                // Returns true only when the folder belongs to this connection and the data server
                // is reachable; the next test checks both false cases.
                Assert.True(editor.TryAppendPublishItem(folder, item));
                item.SetAccessAttributes(AccessAttributes.ReadWriteExecAll);
                // Access attributes are set on the appended item, then its parent is published so
                // that other connections see it.
                editor.PublishFolder(item.Parent);
                return item;
            });
            // Save (SaveItem) of the open script: its item's value.
            script.Script = "x = 2\n";
            _Fixture.On(() =>
            {
                // Saving again writes the type and then the new XML into the same item, so no
                // second item appears in the folder.
                saved.DataType = BackboneDataType.ScriptDataType;
                saved.Value = ScriptItemProcessor.GetXml(script);
            });

            // Open (OpenScript): the pointer of the path, then whether the item is the latest, then its script.
            var other = _Fixture.Connect();
            // The second connection waits until it both resolves the path and sees the second
            // save's text, so every later read gets "x = 2".
            DataServerFixture.WaitFor(() => _Fixture.On(() => other.ResolvePointer(path).IsValid && ((string)other[path].Value).Contains("x = 2")));
            BackboneDataItem opened = null;
            var latest = new ManualResetEvent(false);
            _Fixture.On(() =>
            {
                var item = (BackboneDataItem)other[other.ResolvePointer(path)];
                // The handler is attached before IsLatest is called, so the completion cannot be
                // missed; the item passed as the second argument comes back as UserState.
                other.IsLatestQueryCompleted += (s, e) => { opened = e.UserState as BackboneDataItem; latest.Set(); };
                other.IsLatest(item, item);
            });
            // Gives the latest-version query up to 20 seconds to complete before the test fails.
            Assert.True(latest.WaitOne(TimeSpan.FromSeconds(20)));
            var text = _Fixture.On(() => (string)opened.Value);
            // The value read back must still be script XML, and it must carry both fields, the
            // item type, the extension metadata and the parent folder of the save.
            Assert.True(ScriptItemProcessor.IsValidScriptItemXml(text));
            var read = ScriptItemProcessor.GetScriptItem(text);
            Assert.Equal("x = 2\n", read.Script);
            Assert.Equal("Counts", read.Description);
            Assert.Equal(BackboneDataType.ScriptDataType, _Fixture.On(() => opened.DataType));
            // MainContentControl.ScriptExtension, stored at save time, reads back as "script".
            Assert.Equal("script", _Fixture.On(() => opened.SystemMetadata["Extension"].Value));
            Assert.Equal(ScriptsFolder, _Fixture.On(() => opened.Parent.Pointer.FullPath));
        }

        [Fact]
        public void ANewScriptIsNotAppended_ToAFolderOfAnotherConnection_NorWhenTheDataServerIsGone()
        {
            var editor = StartModule();
            var other = _Fixture.Connect();
            // Both connections ensure the same path, but each gets its own folder object: foreign
            // belongs to the other connection and own to the editor.
            var foreign = _Fixture.On(() => other.EnsureFullPath(ScriptsFolder));
            var own = _Fixture.On(() => editor.EnsureFullPath(ScriptsFolder));

            // Appending to a folder object of another connection fails, even though the path is
            // the same.
            Assert.False(_Fixture.On(() => editor.TryAppendPublishItem(foreign, new BackboneDataItem("A", "<ScriptItem/>", BackboneDataType.ScriptDataType))));

            // With the server stopped, an append to the editor's own folder fails too.
            _Fixture.Server.Stop();
            var item = new BackboneDataItem("B", "<ScriptItem/>", BackboneDataType.ScriptDataType);
            Assert.False(_Fixture.On(() => editor.TryAppendPublishItem(own, item)));
            // The failed item is not left in the local folder either.
            Assert.Null(_Fixture.On(() => own.FindItem("B")));
        }

        [Fact]
        public void TheLastScriptPathIsKeptInTheApplicationFolder_AndFoundThereByTheNextStart()
        {
            var editor = StartModule();
            // The base wraps the module's application folder once its connection is initialized.
            var folder = _Fixture.On(() => editor.ApplicationRemoteFolder ?? editor.EnsureFullPath(editor.ApplicationRemoteFolderLocator));
            // The decorator looks for its settings folder and items under the application folder,
            // and makes them if it does not find them.
            var first = _Fixture.On(() => new ScriptEditorFolderDecorator(editor, folder, true));
            // The settings folder and its two items are made after five seconds of looking for them.
            DataServerFixture.WaitFor(() => first.LastScriptPathDataItem != null && first.ScriptEditorSettingsDataItem != null);
            // The settings folder sits under the module's installed-application folder.
            Assert.Equal("||System|Installed|Script Editor|Settings", _Fixture.On(() => first.LastScriptPathDataItem.Parent.Pointer.FullPath));
            // The module keeps the editor's last path there (MainContentControl_LastScriptPathChanged).
            _Fixture.On(() => first.LastScriptPathDataItem.Value = ScriptsFolder);

            var next = _Fixture.Connect();
            var itemPath = "||System|Installed|Script Editor|Settings|LastScriptPath";
            // The next connection waits until it sees the stored value, so its decorator finds the
            // item instead of making a new one.
            DataServerFixture.WaitFor(() => _Fixture.On(() => next.ResolvePointer(itemPath).IsValid && (string)next[itemPath].Value == ScriptsFolder));
            var nextFolder = _Fixture.On(() => next.EnsureFullPath("||System|Installed|Script Editor"));
            var found = new ManualResetEvent(false);
            var second = _Fixture.On(() =>
            {
                var decorator = new ScriptEditorFolderDecorator(next, nextFolder, true);
                // The handler is attached inside the same call that builds the decorator, so an
                // early find cannot slip past it.
                decorator.LastScriptPathDataItemChanged += (s, e) => found.Set();
                return decorator;
            });
            // Found at once, not made again.
            Assert.True(found.WaitOne(TimeSpan.FromSeconds(3)));
            Assert.Equal(ScriptsFolder, _Fixture.On(() => second.LastScriptPathDataItem.Value.ToString()));
            // Exactly one LastScriptPath item, so the second decorator made no duplicate.
            Assert.Single(_Fixture.On(() => nextFolder.FindChild("Settings").Items.Where(i => i.Name == "LastScriptPath").ToList()));
        }

        [Fact]
        public void ATestRunShowsTheScriptsDebugLinesInOrder_ThenItsErrors_AndEnds()
        {
            var connection = _Fixture.Connect();
            // As TestRunScriptWindow.RunScript: each message line is flushed to the results list as it is added.
            var throttler = new TextThrottler { FlushOnAdd = true };
            var lines = new List<string>();
            throttler.Flushed += (s, e) => lines.AddRange(e.Messages);
            // Two debug lines and then an exception, so the run ends as failed.
            var runner = new ScriptRunner("Debug.WriteLine('first')\nDebug.WriteLine('second')\nraise ValueError('bad input')\n")
            {
                ScriptCancellationToken = new CancellationTokenSource().Token
            };
            runner.DebugMessageWritten += (s, e) => throttler.Add(e.Message);
            runner.TaskStatusMessageWritten += (s, e) => throttler.Add(e.Message);
            // The leading newline splits into an empty line once the throttler breaks the text at
            // line ends; that empty line is what the test checks after the end line.
            runner.RunFailed += (s, e) => throttler.Add(Environment.NewLine + string.Join(Environment.NewLine, e.Errors));
            var ended = false;
            runner.RunEnded += (s, e) => ended = true;

            // RunEnded has already fired when Run returns, so ended can be checked right away.
            runner.Run(connection, "||Data|Sheet1", null, false);

            Assert.True(ended);
            // The runner's own lines, then the failure's errors after an empty line.
            int first = lines.IndexOf("first");
            // At least one line comes before "first"; the joined lines are the failure message, to
            // show what did arrive.
            Assert.True(first > 0, string.Join("|", lines));
            Assert.Equal("second", lines[first + 1]);
            int end = lines.IndexOf("Script Run End (Result: Failed)");
            Assert.True(end > first + 1);
            Assert.Equal(string.Empty, lines[end + 1]);
            // The error text comes after the end line and the empty line.
            Assert.Contains("ValueError: bad input", lines.Skip(end + 2));
        }

        [Fact]
        public void TheThrottlerSplitsLines_FlushesAtMostTheAskedNumber_AndItsTimerFlushesTheRest()
        {
            var throttler = new TextThrottler();
            var batches = new List<List<string>>();
            var flushed = new ManualResetEvent(false);
            // Flushed can be raised on the timer's thread, so the list is locked.
            throttler.Flushed += (s, e) => { lock (batches) batches.Add(e.Messages); flushed.Set(); };

            // One call adds three lines; without FlushOnAdd or the timer, nothing is flushed yet.
            throttler.Add("one" + Environment.NewLine + "two" + Environment.NewLine + "three");
            Assert.Empty(batches);
            // Flush(2) hands over at most two lines, so "three" stays pending.
            throttler.Flush(2);
            Assert.Equal(new[] { "one", "two" }, batches.Single());
            Assert.NotNull(throttler.LastFlushed);

            flushed.Reset();
            // Keeps the first flush time, so a later change shows that the timer flushed.
            var first = throttler.LastFlushed;
            // Turning the timer on flushes what is still pending.
            throttler.IsTimerEnabled = true;
            Assert.True(flushed.WaitOne(TimeSpan.FromSeconds(5)));
            // the timer's thread marks the time after the handlers have run
            Assert.True(SpinWait.SpinUntil(() => throttler.LastFlushed != first, 5000));
            // Turned off again so that no further batch lands before the checks.
            throttler.IsTimerEnabled = false;
            // The second batch holds only the line that was left over.
            lock (batches) Assert.Equal(new[] { "three" }, batches[1]);

            throttler.Add("four");
            // Clear drops the pending "four" and resets LastFlushed.
            throttler.Clear();
            // With nothing pending, Flush raises no Flushed, so the batch count stays at 2.
            throttler.Flush();
            Assert.Equal(2, batches.Count);
            Assert.Null(throttler.LastFlushed);
        }

        [Fact]
        public void AutosavedScriptsAreOfferedOnTheNextStart_AndDeletedOnceRecovered()
        {
            var appData = Path.Combine(_Fixture.Folder, "appdata");
            var previous = Environment.GetEnvironmentVariable("XDG_CONFIG_HOME");
            // On Unix, .NET resolves SpecialFolder.ApplicationData from XDG_CONFIG_HOME, so the
            // autosave folder lands inside the fixture's folder.
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", appData);
            try
            {
                // The same ApplicationData root now resolves under the fixture's folder.
                var autoSave = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "Daltemex", "Moxie", "Scripts", "AutoSave");
                // With no autosave folder yet, a manager finds nothing to recover.
                Assert.Empty(new ScriptRecoveryManager().RecoveredScripts);
                Directory.CreateDirectory(autoSave);
                // An unsaved script as a file named "Script 1.script".
                File.WriteAllText(Path.Combine(autoSave, "Script 1.script"), "print('unsaved')\n");

                var manager = new ScriptRecoveryManager();
                var recovered = manager.RecoveredScripts.Single();
                // The description is the file name without its ".script" extension, and the script
                // is the file's text.
                Assert.Equal("Script 1", recovered.Description);
                Assert.Equal("print('unsaved')\n", recovered.Script);

                // Deleting the recovered scripts removes their files, so a fresh manager finds
                // nothing.
                manager.DeleteRecoveredScripts();
                Assert.Empty(Directory.GetFiles(autoSave));
                Assert.Empty(new ScriptRecoveryManager().RecoveredScripts);
            }
            finally
            {
                // Restored even when an assert fails, so later tests see the original value.
                Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", previous);
            }
        }

        [Fact]
        public void TheGacListHoldsTheAssembliesOfItsFolderTree_AndSkipsFilesThatAreNone()
        {
            var windows = Path.Combine(_Fixture.Folder, "Windows");
            // The enumerator looks for the GAC under SystemRoot, which is pointed at this folder
            // below.
            var gac = Path.Combine(windows, @"assembly\GAC");
            // One file a folder: the enumerator adds from parallel workers when no dispatcher is given.
            var nested = Path.Combine(gac, "xunit.assert", "2.0");
            Directory.CreateDirectory(nested);
            File.Copy(typeof(Assert).Assembly.Location, Path.Combine(gac, "xunit.assert.dll"));
            File.Copy(typeof(ScriptItem).Assembly.Location, Path.Combine(nested, "Daltemex.Script.dll"));
            // A text file with a .dll name, next to the nested folder, which the list must skip.
            File.WriteAllText(Path.Combine(Path.Combine(gac, "xunit.assert"), "native.dll"), "not an assembly");
            var previous = Environment.GetEnvironmentVariable("SystemRoot");
            // Sends the enumerator to the tree built above instead of the machine's own folder.
            Environment.SetEnvironmentVariable("SystemRoot", windows);
            try
            {
                var enumerator = new GacAssemblyEnumerator();
                var folders = new List<string>();
                // Directories are reported from parallel workers, so the list is locked.
                enumerator.EnumeratingDirectory += (s, e) => { lock (folders) folders.Add(e.Directory.Name); };
                enumerator.LoadAssemblies();

                // Sorted because parallel workers add in no fixed order. Only the two real
                // assemblies appear, and native.dll does not.
                Assert.Equal(new[] { "Daltemex.Script", "xunit.assert" }, enumerator.Assemblies.Select(a => a.Name).OrderBy(n => n));
                // The nested "2.0" folder was visited.
                Assert.Contains("2.0", folders);

                // A root that does not exist yields an empty list, not an exception.
                Environment.SetEnvironmentVariable("SystemRoot", Path.Combine(_Fixture.Folder, "none"));
                var none = new GacAssemblyEnumerator();
                none.LoadAssemblies();
                Assert.Empty(none.Assemblies);
            }
            finally
            {
                Environment.SetEnvironmentVariable("SystemRoot", previous);
            }
        }
    }
}
