/*
 * Tests helpers of the controls library against in-memory data objects. The first class covers the
 * natural sort comparer, used through ArrayList.Sort, and the sortable observable collection. It
 * also covers the generic delegate command, disk-size conversion and localized enum texts. The
 * second class checks how DataUtil finds release folders and recognizes media extensions. Where a
 * test depends on an object's place in a tree, it builds parents by calling the folders'
 * non-public AddChild and AddItem through reflection. Each test creates its own objects and shares
 * no state with the others.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using Daltemex.Controls;
using Daltemex.Controls.Commands;
using Daltemex.Controls.Converters;
using Daltemex.Data;
using Xunit;

namespace Daltemex.Controls.Tests
{
    /// <summary>077's orderings of the data server's folders and items, its command and its value texts.</summary>
    public class SortingAndCommandTests
    {
        /// <summary>
        /// ArrayList.Sort takes a non-generic IComparer, which is how NaturalSortComparer is
        /// applied here. The comparer sees the BackboneData objects themselves. Only the names are
        /// kept afterwards, so one assertion can compare the whole order.
        /// </summary>
        private static List<string> Sorted(ListSortDirection direction, params BackboneData[] data)
        {
            var list = new ArrayList(data);
            list.Sort(new NaturalSortComparer(direction));
            return list.Cast<BackboneData>().Select(d => d.Name).ToList();
        }

        [Fact]
        public void NaturalSort_FoldersFirst_NumbersByValue_CaseIgnored()
        {
            var names = Sorted(ListSortDirection.Ascending,
                new BackboneDataItem("sheet 10", "", BackboneDataType.StringDataType),
                new BackboneDataItem("Sheet 2", "", BackboneDataType.StringDataType),
                new BackboneDataFolder("Zeta"),
                new BackboneDataItem("Sheet 1", "", BackboneDataType.StringDataType),
                new BackboneDataFolder("alpha"));

            // Folders alpha and Zeta come before every item and are compared without case, so "a"
            // comes before "Z". The items compare their digit runs by value, so 1 < 2 < 10. A
            // plain case-blind text comparison would put "sheet 10" between "Sheet 1" and "Sheet
            // 2".
            Assert.Equal(new[] { "alpha", "Zeta", "Sheet 1", "Sheet 2", "sheet 10" }, names);
        }

        [Fact]
        public void NaturalSort_Descending_ReversesNamesButKeepsFoldersFirst()
        {
            var names = Sorted(ListSortDirection.Descending,
                new BackboneDataItem("a2", "", BackboneDataType.StringDataType),
                new BackboneDataFolder("f"),
                new BackboneDataItem("a10", "", BackboneDataType.StringDataType));

            // Descending reverses only the items, and a10 comes before a2 because 10 > 2 by value.
            // Folder f still comes first.
            Assert.Equal(new[] { "f", "a10", "a2" }, names);
        }

        [Fact]
        public void NaturalSort_DataPipeSheets_OrderBySheetIndexNotName()
        {
            // The folders are linked in the order root, Data, Sources, DataPipe by Attach, and
            // both sheets go into DataPipe.
            var sources = new BackboneDataFolder("Sources");
            var pipe = new BackboneDataFolder("DataPipe");
            var data = new BackboneDataFolder("Data");
            var root = new BackboneDataFolder(string.Empty);
            var first = new BackboneDataItem("Zulu", "", BackboneDataType.DataSheetDataType);
            var second = new BackboneDataItem("Alpha", "", BackboneDataType.DataSheetDataType);
            // The sheet index is 1 for Zulu and 2 for Alpha, and the items are passed in reverse
            // (second, first). Sorting by name would put Alpha first, so the expected Zulu, Alpha
            // can only come from the index.
            first.SystemMetadata.Add(BackboneDataItem.SheetIndexMetadataName, new MetaDataField(BackboneDataItem.SheetIndexMetadataName, 1, BackboneDataType.IntegerDataType));
            second.SystemMetadata.Add(BackboneDataItem.SheetIndexMetadataName, new MetaDataField(BackboneDataItem.SheetIndexMetadataName, 2, BackboneDataType.IntegerDataType));
            Attach(root, data, sources, pipe, first, second);

            Assert.Equal(new[] { "Zulu", "Alpha" }, Sorted(ListSortDirection.Ascending, second, first));
        }

        [Fact]
        public void SortableCollection_SortsWithAComparerGivingAnyPositiveValue()
        {
            var numbers = new SortableObservableCollection<int>(new System.Collections.ObjectModel.ObservableCollection<int> { 30, 10, 20 });

            // a - b returns the raw difference, such as 30 - 10 = 20, not just -1, 0 or 1. Getting
            // 10, 20, 30 requires Sort to act only on the sign of the result.
            numbers.Sort(Comparer<int>.Create((a, b) => a - b));

            Assert.Equal(new[] { 10, 20, 30 }, numbers);
        }

        /// <summary>Builds ||Data|Sources|DataPipe with the items in it (the folders' AddChild is the library's own).</summary>
        private static void Attach(BackboneDataFolder root, BackboneDataFolder data, BackboneDataFolder sources, BackboneDataFolder pipe, params BackboneDataItem[] items)
        {
            // AddChild and AddItem are non-public instance methods, so they are looked up by name.
            // GetMethod returns null if no such method exists, and the Invoke calls below would
            // then throw NullReferenceException.
            var addChild = typeof(BackboneDataFolder).GetMethod("AddChild", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic);
            var addItem = typeof(BackboneDataFolder).GetMethod("AddItem", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic);
            addChild.Invoke(root, new object[] { data });
            addChild.Invoke(data, new object[] { sources });
            addChild.Invoke(sources, new object[] { pipe });
            foreach (var item in items)
            {
                addItem.Invoke(pipe, new object[] { item });
            }
        }

        [Fact]
        public void DelegateCommand_ExecutesWithParameter_AndTellsLiveListenersOnly()
        {
            string executed = null;
            bool allowed = false;
            // CanExecute needs both the flag and a non-null parameter. As the flag turns on and
            // the parameter turns null, the three checks below answer false, true and false.
            var command = new DelegateCommand<string>(p => executed = p, p => allowed && p != null);
            int raised = 0;
            EventHandler listener = (s, e) => raised++;
            command.CanExecuteChanged += listener;

            Assert.False(command.CanExecute("x"));
            allowed = true;
            Assert.True(command.CanExecute("x"));
            // The non-generic ICommand.CanExecute is expected to refuse null even while the flag
            // is set.
            Assert.False(((System.Windows.Input.ICommand)command).CanExecute(null));
            command.Execute("x");
            Assert.Equal("x", executed);

            // The first raise reaches the listener; the second comes after the listener is
            // removed. A command that kept the handler would count 2 instead of 1.
            command.RaiseCanExecuteChanged();
            command.CanExecuteChanged -= listener;
            command.RaiseCanExecuteChanged();
            Assert.Equal(1, raised);
        }

        [Fact]
        public void DelegateCommand_WithoutExecuteMethod_IsRefused()
        {
            // A null execute delegate must be rejected by the constructor itself, with
            // ArgumentNullException.
            Assert.Throws<ArgumentNullException>(() => new DelegateCommand<object>(null));
        }

        [Fact]
        public void DiskSize_ShownInUnitAndReadBack()
        {
            // 1000 is below 1024 and stays in Bytes. 5 * 1024 * 1024 is exactly 5 MB and 3 * 1024³
            // exactly 3 GB, so the units step by 1024. For 5.5 MB the readable number is expected
            // to be 5, so the fraction is dropped rather than rounded.
            Assert.Equal("Bytes", DiskSizeHelper.GetDiskSizeDesignation(1000));
            Assert.Equal("MB", DiskSizeHelper.GetDiskSizeDesignation(5 * 1024 * 1024));
            Assert.Equal("GB", DiskSizeHelper.GetDiskSizeDesignation(3.0 * 1024 * 1024 * 1024));
            Assert.Equal(5, DiskSizeHelper.GetDiskSizeAsHumanReadable(5.5 * 1024 * 1024));

            // Converting back multiplies by the unit's factor, so 5 MB gives 5 * 1048576 =
            // 5242880. A value in Bytes is returned unchanged, and a missing number gives 0.
            Assert.Equal(5.0 * 1024 * 1024, DiskSizeHelper.ConvertHumanReadableBackToDiskSize(5, "MB"));
            Assert.Equal(7, DiskSizeHelper.ConvertHumanReadableBackToDiskSize(7, "Bytes"));
            Assert.Equal(0, DiskSizeHelper.ConvertHumanReadableBackToDiskSize(null, "Bytes"));
        }

        [Fact]
        public void EnumTexts_ComeFromTheResources_AndParseBack()
        {
            Assert.Equal("Yes", Localized.YesNoEnum.Yes.GetStringFromEnum());
            Assert.Equal("is greater than or equal to", Localized.EvaluateEnum.IsGreatThanOrEqual.GetStringFromEnum("x"));
            // GetEnumFromString returns the given default when the text matches no enum text.
            // Translate returns the key itself when no resource holds it.
            Assert.Equal(Localized.YesNoEnum.No, Localized.GetEnumFromString("No", Localized.YesNoEnum.Yes));
            Assert.Equal(Localized.YesNoEnum.Yes, Localized.GetEnumFromString("not a value", Localized.YesNoEnum.Yes));
            Assert.Equal("no such key", Localized.Translate("no such key"));
        }
    }
}

namespace Daltemex.Controls.Tests
{
    /// <summary>077's rules about workspace folders and file kinds (DataUtil), as the open/save dialogs use them.</summary>
    public class DataUtilTests
    {
        /// <summary>
        /// Places each folder under a common parent named "Workspace 1", using the non-public
        /// AddChild, so DataUtil can look among siblings. Returns that parent.
        /// </summary>
        private static BackboneDataFolder Workspace(params BackboneDataFolder[] children)
        {
            var workspace = new BackboneDataFolder("Workspace 1");
            var addChild = typeof(BackboneDataFolder).GetMethod("AddChild", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic);
            foreach (var child in children)
            {
                addChild.Invoke(workspace, new object[] { child });
            }
            return workspace;
        }

        [Fact]
        public void ReleaseFolder_IsFoundByItsMarker_AndATextMarkerBecomesTheNumber()
        {
            var draft = new BackboneDataFolder("Draft");
            var release = new BackboneDataFolder("Release");
            // The marker starts out as a string field. GetReleaseFolder is expected to find the
            // sibling by it and to rewrite the field in place as an integer holding
            // (int)FolderTypes.Release.
            release.SystemMetadata.Add("Release", new MetaDataField("Release", "telvidor_release_folder", BackboneDataType.StringDataType));
            Workspace(draft, release);

            Assert.Same(release, DataUtil.GetReleaseFolder(draft));
            Assert.Equal((int)FolderTypes.Release, release.SystemMetadata["Release"].Value);
            Assert.Equal(BackboneDataType.IntegerDataType, release.SystemMetadata["Release"].DataType);
            // A second lookup must still find the folder now that the marker is numeric. A folder
            // without a workspace parent gives null.
            Assert.Same(release, DataUtil.GetReleaseFolder(draft));
            Assert.Null(DataUtil.GetReleaseFolder(new BackboneDataFolder("Alone")));
        }

        [Fact]
        public void MediaAndImageFiles_AreKnownByTheirExtension()
        {
            var movie = new BackboneDataItem("a.mp4", "file", BackboneDataType.UnknownFileDataType);
            // The extension value is stored without a dot. "MP4" in capitals still counts as
            // media, so the check ignores case.
            movie.SystemMetadata.Add("Extension", new MetaDataField("Extension", "MP4", BackboneDataType.StringDataType));
            var picture = new BackboneDataItem("b.png", "file", BackboneDataType.UnknownFileDataType);
            picture.SystemMetadata.Add("Extension", new MetaDataField("Extension", "png", BackboneDataType.StringDataType));
            var text = new BackboneDataItem("c.txt", "file", BackboneDataType.UnknownFileDataType);
            text.SystemMetadata.Add("Extension", new MetaDataField("Extension", "txt", BackboneDataType.StringDataType));

            Assert.True(DataUtil.IsMultiMediaContent(movie));
            Assert.True(DataUtil.IsMultiMediaContent(picture));
            Assert.False(DataUtil.IsMultiMediaContent(text));
            // A null extension is not valid. An item that lacks an Extension field yields null
            // instead of throwing.
            Assert.False(DataUtil.IsValidMediaExtension(null));
            Assert.Null(DataUtil.GetFileExtension(new BackboneDataItem("d", "x", BackboneDataType.StringDataType)));
        }

        [Fact]
        public void AnExtensionFieldWithoutValue_GivesNoExtension()
        {
            var item = new BackboneDataItem("e", "file", BackboneDataType.UnknownFileDataType);
            // Even with the field present, a null Value must give a null extension.
            item.SystemMetadata.Add("Extension", new MetaDataField("Extension", null, BackboneDataType.StringDataType));

            Assert.Null(DataUtil.GetFileExtension(item));
        }
    }
}
