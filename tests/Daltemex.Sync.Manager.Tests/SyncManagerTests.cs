/*
 * Drives the sync manager's client data model against a running data server through two
 * connections: one writes items as the Sync Service would, the other reads them as the manager
 * does. The constructor publishes the service folder with four string items and a separate task
 * folder, then waits until the manager's connection sees all four, so each test starts from the
 * same received state. Helpers chain: ServiceAddsTask publishes a task item, ManagerTask waits for
 * it on the manager side and builds the task from it, and OpenModel adds such tasks to a model
 * opened on the service folder. Effects that cross connections are polled with
 * DataServerFixture.WaitFor, not asserted at once.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Runtime.Serialization.Formatters.Binary;
using Daltemex.Data;
using Daltemex.Data.Tests;
using Daltemex.Sync.Manager.Shared;
using Xunit;

namespace Daltemex.SyncManager.Tests
{
    /// <summary>
    /// A Sync Service's folder on the data-server stand-in, written by a second connection as the service would. Mono's
    /// WindowsBase does not implement PropertyChangedEventManager.AddListener, which the data model calls for each task
    /// item of its folder: the model is opened on the service's folder without task items and is handed the tasks of
    /// the service's items (made as it makes them), kept in a folder beside it.
    /// </summary>
    public class SyncManagerTests : IDisposable
    {
        /// <summary>
        /// Pipe-separated data-server path of the service folder; the constructor creates it, and
        /// the model is always opened on it.
        /// </summary>
        private const string ServicePath = "||System|Installed|HOST|Sync Service";
        /// <summary>
        /// Sibling folder for task items that OpenModel hands to the model itself, rather than the
        /// model finding them in ServicePath.
        /// </summary>
        private const string TasksPath = "||System|Installed|HOST|Tasks";

        /// <summary>
        /// A fresh instance per test class instance, so no data-server state carries over between
        /// facts; Dispose tears it down.
        /// </summary>
        private readonly DataServerFixture _Fixture = new DataServerFixture();
        /// <summary>
        /// Writer side: publishes folders and items and later changes their values and metadata as
        /// the service would.
        /// </summary>
        private readonly BackboneConnection _Service;
        /// <summary>
        /// Reader side, connected only after the service folder exists; every model and task under
        /// test is built from what this connection receives.
        /// </summary>
        private readonly BackboneConnection _Manager;

        public SyncManagerTests()
        {
            _Service = _Fixture.Connect();
            _Fixture.On(() =>
            {
                // EnsureFullPath creates any missing folders along the path and returns the last
                // one, which receives the four items below.
                var folder = _Service.EnsureFullPath(ServicePath);
                _Service.EnsureFullPath(TasksPath);
                // Four names give the count of 4 awaited below; tests later write RemoteStatus and
                // NetworkAccessInfo, and use Settings as an item that is not a task.
                foreach (var name in new[] { "RemoteBrowse", "NetworkAccessInfo", "RemoteStatus", "Settings" })
                {
                    _Service.AppendPublishItem(folder, new BackboneDataItem(name, string.Empty, BackboneDataType.StringDataType));
                }
            });
            _Manager = _Fixture.Connect();
            // The null check guards the second GetFolder call; polling until all four items
            // arrived keeps tests from racing the initial transfer.
            DataServerFixture.WaitFor(() => _Fixture.On(() => _Manager.GetFolder(new BackboneDataPointer(ServicePath)) != null && _Manager.GetFolder(new BackboneDataPointer(ServicePath)).Items.Count == 4));
        }

        public void Dispose()
        {
            _Fixture.Dispose();
        }

        /// <summary>
        /// Sets both ends; which one becomes the task's Source or Target depends on the type, e.g.
        /// for DataServerToFileSystem the data-server path is read back as Source.
        /// </summary>
        private static SyncTaskDefinitionCore Definition(TaskType type, string name, string fileSystemPath, string dataServerPath)
        {
            var definition = new SyncTaskDefinitionCore { Name = name, SyncTaskType = type };
            definition.SourceFileSystem.Path = fileSystemPath;
            definition.SourceDataServer.Path = dataServerPath;
            return definition;
        }

        /// <summary>The service's item (to be called on the dispatcher).</summary>
        private BackboneDataItem ServiceItem(string folder, string name)
        {
            // Looks the item up through the service's own connection, so writes to it travel to
            // the manager as the service's would.
            return _Service.GetFolder(new BackboneDataPointer(folder)).FindItem(name);
        }

        /// <summary>The service writes a task, with its status, into the folder.</summary>
        private Guid ServiceAddsTask(string folder, SyncTaskDefinitionCore definition, SyncTaskStatusValue status)
        {
            _Fixture.On(() =>
            {
                // The item is named by the definition's Id string and carries its XML, so
                // ManagerTask can find it by the same Id.
                var item = new BackboneDataItem(definition.Id.ToString(), definition.ToXml(), BackboneDataType.StringDataType);
                // Status goes into system metadata as an int; the tasks read it back as the string
                // "1" for Active and "0" for Inactive.
                item.SystemMetadata.Add(SyncTaskItem.StatusMetadataName, new MetaDataField(SyncTaskItem.StatusMetadataName, (int)status));
                _Service.AppendPublishItem(_Service.GetFolder(new BackboneDataPointer(folder)), item);
            });
            return definition.Id;
        }

        /// <summary>The task of the item the manager sees, as the model makes it.</summary>
        private SyncTaskItem ManagerTask(string folder, Guid id)
        {
            BackboneDataItem item = null;
            // The assignment inside the lambda keeps the last lookup, so once polling ends item
            // holds the found item.
            DataServerFixture.WaitFor(() => (item = _Fixture.On(() => _Manager.GetFolder(new BackboneDataPointer(folder)).FindItem(id.ToString()))) != null);
            // The factory picks the task subclass from the definition's type, as the casts in the
            // first test rely on.
            return _Fixture.On(() => SyncTaskItemFactory.CreateTaskInstance(item));
        }

        private SyncServiceInstanceClientDataModel OpenModel(params Guid[] tasks)
        {
            // The model gets the service folder and the connection; no tasks are added yet.
            var model = _Fixture.On(() => new SyncServiceInstanceClientDataModel(_Manager.GetFolder(new BackboneDataPointer(ServicePath)), _Manager));
            // Tasks are added in the order of the ids, each only after its item arrived, so
            // SyncTasks[0] is the first id passed.
            foreach (var id in tasks)
            {
                var task = ManagerTask(TasksPath, id);
                _Fixture.On(() => model.SyncTasks.Add(task));
            }
            return model;
        }

        [Fact]
        public void TheServicesTasksAreReadFromItsItemsAndFollowThem()
        {
            // Both tasks go straight into the service folder, which the model is not opened on
            // here.
            var push = ServiceAddsTask(ServicePath, Definition(TaskType.FileSystemToDataServer, "Photos", @"C:\Photos", "||Data|Photos"), SyncTaskStatusValue.Active);
            var pull = ServiceAddsTask(ServicePath, Definition(TaskType.DataServerToFileSystem, "Reports", @"\\srv\reports", "||Data|Reports"), SyncTaskStatusValue.Inactive);

            // The cast confirms the factory chose FileToDSSyncTaskItem for a
            // file-system-to-data-server definition.
            var photos = (FileToDSSyncTaskItem)ManagerTask(ServicePath, push);
            Assert.Equal(new[] { "Photos", @"C:\Photos", "||Data|Photos", "1" },
                new[] { photos.Name, photos.TaskDefinition.Source.Path, photos.TaskDefinition.Target.Path, photos.Status.Value });
            // Here Source is the data-server path and Target the file-system path, the reverse of
            // the push task.
            var reports = (DSToFileSystemTaskItem)ManagerTask(ServicePath, pull);
            Assert.Equal(new[] { "||Data|Reports", @"\\srv\reports", "0" }, new[] { reports.TaskDefinition.Source.Path, reports.TaskDefinition.Target.Path, reports.Status.Value });

            // The service stops the task and moves its folder.
            _Fixture.On(() => ServiceItem(ServicePath, push.ToString()).SystemMetadata[SyncTaskItem.StatusMetadataName].Value = 0);
            // The task object built earlier follows its item: changing the status metadata on the
            // service side updates photos.Status.
            DataServerFixture.WaitFor(() => _Fixture.On(() => photos.Status.Value) == "0");
            // Rebuilding the definition from the task's own XML keeps its Id, type and name, so
            // only the source path changes.
            var moved = SyncTaskDefinitionCore.CreateInstance(photos.GenerateXml(photos));
            moved.SourceFileSystem.Path = @"C:\Pictures";
            _Fixture.On(() => ServiceItem(ServicePath, push.ToString()).Value = moved.ToXml());
            DataServerFixture.WaitFor(() => _Fixture.On(() => photos.TaskDefinition.Source.Path) == @"C:\Pictures");

            // An item whose value is not a task definition yields null instead of a task.
            Assert.Null(_Fixture.On(() => SyncTaskItemFactory.CreateTaskInstance(ServiceItem(ServicePath, "Settings"))));
        }

        [Fact]
        public void ANewTaskIsNamedAfterTheOthersAndAnEditIsWrittenToItsItem()
        {
            var empty = OpenModel();
            // With no tasks in the model the first suggested name is "Task 1".
            Assert.Equal("Task 1", _Fixture.On(() => empty.GetNextTaskName()));
            var first = ServiceAddsTask(TasksPath, Definition(TaskType.FileSystemToDataServer, "Task 1", @"C:\A", "||Data|A"), SyncTaskStatusValue.Inactive);
            var second = ServiceAddsTask(TasksPath, Definition(TaskType.TwoWaySync, "Task 2", @"C:\B", "||Data|B"), SyncTaskStatusValue.Inactive);
            // Tasks come from TasksPath; the model itself is opened on the service folder.
            var model = OpenModel(first, second);

            // With "Task 1" and "Task 2" present the next suggestion is "Task 3".
            Assert.Equal("Task 3", _Fixture.On(() => model.GetNextTaskName()));
            var listed = model.SyncTasks[0];
            // Name comparison ignores case: "task 2" clashes with the other task, while listed's
            // own name passes because its own guid is excluded.
            Assert.False(_Fixture.On(() => model.IsTaskNameUnique("task 2", listed.DataStore.Pointer.Guid)));
            Assert.True(_Fixture.On(() => model.IsTaskNameUnique("Task 1", listed.DataStore.Pointer.Guid)));
            // An empty name is refused outright, even when called outside _Fixture.On.
            Assert.False(model.IsTaskNameUnique(string.Empty, Guid.Empty));

            // The edit keeps listed's Id and type; only name and source path change.
            var edit = SyncTaskDefinitionCore.CreateInstance(listed.GenerateXml(listed));
            edit.Name = "Archive";
            edit.SourceFileSystem.Path = @"E:\Archive";
            // UpdateTask changes the in-memory task at once, asserted next without waiting, and
            // writes the item, which the service sees later.
            _Fixture.On(() => model.UpdateTask(listed, edit));
            Assert.Equal(@"E:\Archive", ((FileToDSSyncTaskItem)listed).TaskDefinition.Source.Path);
            DataServerFixture.WaitFor(() => _Fixture.On(() => (string)ServiceItem(TasksPath, first.ToString()).Value).Contains("Archive"));
            // The written XML keeps the task's type.
            Assert.Equal(TaskType.FileSystemToDataServer, SyncTaskDefinitionCore.CreateInstance(_Fixture.On(() => (string)ServiceItem(TasksPath, first.ToString()).Value)).SyncTaskType);
        }

        [Fact]
        public void ATaskIsActivatedOnlyWhenNoActiveTaskSharesAnEnd()
        {
            // The only active task; the others below each share an end with it or with Free.
            var active = ServiceAddsTask(TasksPath, Definition(TaskType.FileSystemToDataServer, "Active", @"C:\In", "||Data|In"), SyncTaskStatusValue.Active);
            var free = ServiceAddsTask(TasksPath, Definition(TaskType.FileSystemToDataServer, "Free", @"C:\Free", "||Data|Free"), SyncTaskStatusValue.Inactive);
            var sameTarget = ServiceAddsTask(TasksPath, Definition(TaskType.TwoWaySync, "Same target", @"C:\Other", "||Data|In"), SyncTaskStatusValue.Inactive);
            // Same folder as Active in different case, so file-system paths are compared without
            // regard to case.
            var sameFolder = ServiceAddsTask(TasksPath, Definition(TaskType.DataServerToFileSystem, "Same folder", @"c:\in", "||Data|Elsewhere"), SyncTaskStatusValue.Inactive);
            // Shares its data-server path with Free; both are inactive, so they clash only when
            // activated together.
            var twin = ServiceAddsTask(TasksPath, Definition(TaskType.FileSystemToDataServer, "Twin", @"C:\Twin", "||Data|Free"), SyncTaskStatusValue.Inactive);
            var model = OpenModel(active, free, sameTarget, sameFolder, twin);
            // Maps ids to the model's own task objects before asking, since CanActivateTask takes
            // the model's tasks.
            Func<Guid[], bool> canActivate = ids => _Fixture.On(() => model.CanActivateTask(ids.Select(id => model.SyncTasks.Single(t => t.Id == id)).ToList()));

            Assert.True(canActivate(new[] { free }));
            Assert.False(canActivate(new[] { active }));
            Assert.False(canActivate(new[] { sameTarget }));
            Assert.False(canActivate(new[] { sameFolder }));
            // Each alone would be free of Active, but a batch is refused when two of its members
            // share an end.
            Assert.False(canActivate(new[] { free, twin }));
        }

        [Fact]
        public void TheServicesLogRecordsUpdateTheirTaskAndItsKeptHistory()
        {
            var id = ServiceAddsTask(TasksPath, Definition(TaskType.FileSystemToDataServer, "Photos", @"C:\Photos", "||Data|Photos"), SyncTaskStatusValue.Active);
            var model = OpenModel(id);
            var task = model.SyncTasks[0];
            // Each write to RemoteStatus is one record: task id, running status, then the action
            // text; LastAction is everything after the second tab.
            Action<string> log = line => _Fixture.On(() => ServiceItem(ServicePath, "RemoteStatus").Value = line);

            log(id + "\tWarnings\t10:00\tcopied a.jpg");
            DataServerFixture.WaitFor(() => _Fixture.On(() => task.LastAction) == "10:00\tcopied a.jpg");
            Assert.Equal(SyncTaskRunningStatusValue.Warnings, task.RunningStatus);
            // Before StartActionHistory a record updates LastAction and RunningStatus but adds
            // nothing to the history.
            Assert.Empty(task.ActionHistory);

            _Fixture.On(() => model.StartActionHistory(task));
            log(id + "\tErrors\t10:01\tcannot read b.jpg");
            // A record for another task and one that is not a record at all are ignored.
            log(Guid.NewGuid() + "\tNormal\t10:02\tanother task");
            log("not a log record");
            // An empty status field still adds the action but leaves RunningStatus at Errors, as
            // asserted below.
            log(id + "\t\t10:03\tcopied c.jpg");
            DataServerFixture.WaitFor(() => _Fixture.On(() => task.ActionHistory.Count) == 2);
            Assert.Equal(new[] { "10:01\tcannot read b.jpg", "10:03\tcopied c.jpg" }, _Fixture.On(() => task.ActionHistory.ToArray()));
            Assert.Equal(SyncTaskRunningStatusValue.Errors, task.RunningStatus);

            _Fixture.On(() => model.StopActionHistory(task));
            // After StopActionHistory, LastAction keeps following the records while the history
            // stays at two entries.
            log(id + "\tNormal\t10:04\tdone");
            DataServerFixture.WaitFor(() => _Fixture.On(() => task.LastAction) == "10:04\tdone");
            Assert.Equal(2, task.ActionHistory.Count);
        }

        [Fact]
        public void TheServicesNetworkAccountIsStoredEncryptedAndReadBack()
        {
            var model = OpenModel();
            Assert.True(_Fixture.On(() => model.IsInitialized));
            // An empty NetworkAccessInfo item reads back as a credential with an empty user name.
            Assert.Equal(string.Empty, _Fixture.On(() => model.GetNetworkAccessInfo().UserName));

            _Fixture.On(() => model.SaveNetworkAccessInfo(new NetworkCredential("sync", "s3cret", "OFFICE")));
            var stored = string.Empty;
            DataServerFixture.WaitFor(() => (stored = _Fixture.On(() => (string)ServiceItem(ServicePath, "NetworkAccessInfo").Value)).Length > 0);
            // The stored value does not hold the password as plain text.
            Assert.DoesNotContain("s3cret", stored);

            var read = _Fixture.On(() => model.GetNetworkAccessInfo());
            // Reading back through the model restores user name, domain and password.
            Assert.Equal(new[] { "sync", "OFFICE", "s3cret" }, new[] { read.UserName, read.Domain, read.Password });
        }

        [Fact]
        public void CopiedTasksSurviveTheClipboardAndArePastedAsNewTasks()
        {
            var id = ServiceAddsTask(ServicePath, Definition(TaskType.TwoWaySync, "Shared", @"D:\Shared", "||Data|Shared"), SyncTaskStatusValue.Active);
            // Cut mode is set so the round trip can show it is carried along with the task list.
            var copy = new SyncTaskClipboardFormat(new List<SyncTaskItem> { ManagerTask(ServicePath, id) }) { Mode = SyncTaskClipboardFormat.SelectionMode.Cut };

            var formatter = new BinaryFormatter();
            var stream = new MemoryStream();
            // BinaryFormatter serialization through a memory stream is how the clipboard payload
            // is carried here.
            formatter.Serialize(stream, copy);
            stream.Position = 0;
            var pasted = (SyncTaskClipboardFormat)formatter.Deserialize(stream);

            Assert.Equal(SyncTaskClipboardFormat.SelectionMode.Cut, pasted.Mode);
            // The pasted entry is turned back into a task by the factory, giving a
            // TwoWaySyncTaskItem again.
            var task = (TwoWaySyncTaskItem)SyncTaskItemFactory.CreateTaskInstance(pasted.SyncTaskList.Single());
            // The pasted task gets a new Id, so it does not collide with the item it was copied
            // from, yet keeps name and both paths.
            Assert.NotEqual(id, task.Id);
            Assert.Equal(new[] { "Shared", @"D:\Shared", "||Data|Shared" }, new[] { task.Name, task.TaskDefinition.Source.Path, task.TaskDefinition.Target.Path });
            // XML that is not a task definition yields null.
            Assert.Null(SyncTaskItemFactory.CreateTaskInstance("<NotATask/>"));
        }
    }
}
