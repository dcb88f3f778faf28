/*
 * Builds field-chooser windows whose property lists are WPF collection views over
 * SelectorFieldWrapper items. Three GetMetadataSelectorWindow overloads read field groups from a
 * MetaDataStorage's default, favorite and additional XML. Each field is tagged with the shared
 * "All" group, with "Favorites" when listed there, and with its own group. GetSelectorWindow
 * instead wraps two caller-supplied lists, each under a single group. Every builder replaces the
 * static SortedPropertiesView and UnsortedPropertiesView, so they always reflect the most recent
 * call, and the returned window shows the sorted view.
 */
using Daltemex.Controls.Localization;
using Daltemex.Data;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows.Data;
using System.Xml.Linq;

namespace Daltemex.Controls
{
    public static class FieldChooser
    {
        /// <summary>
        /// Shared by every builder and reassigned on each call, so a window built earlier keeps its
        /// own view while this property moves on to the newest one.
        /// </summary>
        public static ListCollectionView SortedPropertiesView { get; private set; }
        public static ListCollectionView UnsortedPropertiesView { get; private set; }


        /// <summary>
        /// Leaves out additional groups whose localized name equals selected_group; default groups
        /// are always kept. The group description lists All, then Favorites, then the remaining
        /// groups ordered by display name.
        /// </summary>
        public static FieldChooserWindow GetMetadataSelectorWindow(MetaDataStorage metaDataStorage, string selected_group)
        {
            // A missing storage produces no window, and both static views keep whatever the
            // previous call set.
            if (metaDataStorage == null)
                return null;

            // Each tuple pairs a group's localized item with its field elements. Those elements
            // are read lazily, only when the SelectMany below runs. Every group and field element
            // needs a name attribute, because reading Value on a missing attribute throws.
            var metadataGroupsFields = new List<Tuple<LocalizedItem, IEnumerable<XElement>>>(metaDataStorage.DefaultFieldsMetaData.Elements(XName.Get("group")).Select(
                   gr => new Tuple<LocalizedItem, IEnumerable<XElement>>(
                       LocalizedMetadata.GetLocalizedMetadataFieldGroupItem(gr.Attribute(XName.Get("name")).Value),
                       gr.Elements(XName.Get("field")))));

            // Descendants finds field elements at any depth. The raw name attributes are matched
            // later against each field's raw name, before localization.
            var metadataFavoriteFields = new HashSet<string>(
                                            metaDataStorage.FavoriteFieldsMetaData.Descendants(XName.Get("field")).
                                            Select(f => f.Attribute(XName.Get("name")).Value));


            var additionalGroupsFields = new List<Tuple<LocalizedItem, IEnumerable<XElement>>>(metaDataStorage.AdditionalFieldsMetaData.Elements(XName.Get("group")).Select(
                  gr => new Tuple<LocalizedItem, IEnumerable<XElement>>(
                      LocalizedMetadata.GetLocalizedMetadataFieldGroupItem(gr.Attribute(XName.Get("name")).Value),
                      gr.Elements(XName.Get("field")))));

            foreach (Tuple<LocalizedItem, IEnumerable<XElement>> item in additionalGroupsFields)
            {
                // Compares the group item's Name as text, so selected_group must match that form
                // rather than the raw XML attribute.
                if (item.Item1.Name.ToString() != selected_group)
                    metadataGroupsFields.Add(item);
            }

            // These two items are reused in every wrapper's group array and in the group
            // description, so they appear as the same objects throughout.
            LocalizedItem favorites = LocalizedMetadata.GetLocalizedMetadataFieldGroupItem("Favorites");
            LocalizedItem all = LocalizedMetadata.GetLocalizedMetadataFieldGroupItem("All");

            // Produces one wrapper for each field in each group, keeping duplicates. For example,
            // with "Title" listed as a favorite and present in groups General and Extra, the
            // result is Title [All, Favorites, General] followed by Title [All, Favorites, Extra].
            List<SelectorFieldWrapper> localized_metadata_fields = metadataGroupsFields
                 .SelectMany(gr => gr.Item2, (gr, f) =>
                       new { gr, f })
                 .Select(a => new
                 {
                     a,
                     name = a.f.Attribute(XName.Get("name")).Value
                 })
                 // map field names to its respective metadata groups
                 .Select(a => new
                 {
                     a,
                     groups = metadataFavoriteFields.Contains(a.name)
                                     ? new[] { all, favorites, a.a.gr.Item1 }
                                     : new[] { all, a.a.gr.Item1 }
                 })
                 .Select(a => new SelectorFieldWrapper(
                                    LocalizedMetadata.GetLocalizedMetadataFieldItem(a.a.name),
                                    a.groups
                 )).ToList();


            // Keeps only the first wrapper for each field name, in group order. A field that sits
            // in several groups therefore carries only its first group's tags here. uniqueNames is
            // a List, so each check is a linear search.
            List<SelectorFieldWrapper> metadataFields = new List<SelectorFieldWrapper>();
            List<string> uniqueNames = new List<string>();
            foreach (SelectorFieldWrapper field in localized_metadata_fields)
            {
                if (!uniqueNames.Contains(field.Field.Name.ToString()))
                {
                    metadataFields.Add(field);
                    uniqueNames.Add(field.Field.Name.ToString());
                }
            }

            // The sorted view works on the de-duplicated list, while the unsorted view keeps every
            // wrapper, duplicates included.
            SortedPropertiesView = new ListCollectionView(metadataFields);
            SortedPropertiesView.CustomSort = new FieldSorter(ListSortDirection.Ascending);
            UnsortedPropertiesView = new ListCollectionView(localized_metadata_fields);
            UnsortedPropertiesView.CustomSort = null;


            // All and Favorites are added first so they lead the group list.
            var groupDescription = new SelectorFieldGroupDescription();

            groupDescription.GroupNames.Add(all);
            groupDescription.GroupNames.Add(favorites);

            // Uses LocalizedName as the sort key and falls back to Name when no localized text
            // exists.
            foreach (var mGrField in metadataGroupsFields.OrderBy(a => (a.Item1.LocalizedName == null) ? a.Item1.Name : a.Item1.LocalizedName))
                groupDescription.GroupNames.Add(mGrField.Item1);
            // A single description instance is shared by both views.
            UnsortedPropertiesView.GroupDescriptions.Add(groupDescription);
            SortedPropertiesView.GroupDescriptions.Add(groupDescription);

            // Only the sorted view reaches the window; the unsorted view is reachable only through
            // the static property.
            return new FieldChooserWindow
            {
                Properties = SortedPropertiesView
            };
        }

        /// <summary>
        /// Same pipeline as the other overloads, but all additional groups are included and neither
        /// view gets a group description. The window is built from the de-duplicated list, and
        /// single_selection drives CopyPasteVisible.
        /// </summary>
        public static FieldChooserWindow GetMetadataSelectorWindow(MetaDataStorage metaDataStorage, bool single_selection)
        {
            if (metaDataStorage == null)
                return null;

            var metadataGroupsFields = new List<Tuple<LocalizedItem, IEnumerable<XElement>>>(metaDataStorage.DefaultFieldsMetaData.Elements(XName.Get("group")).Select(
                   gr => new Tuple<LocalizedItem, IEnumerable<XElement>>(
                       LocalizedMetadata.GetLocalizedMetadataFieldGroupItem(gr.Attribute(XName.Get("name")).Value),
                       gr.Elements(XName.Get("field")))));

            var metadataFavoriteFields = new HashSet<string>(
                                            metaDataStorage.FavoriteFieldsMetaData.Descendants(XName.Get("field")).
                                            Select(f => f.Attribute(XName.Get("name")).Value));


            var additionalGroupsFields = new List<Tuple<LocalizedItem, IEnumerable<XElement>>>(metaDataStorage.AdditionalFieldsMetaData.Elements(XName.Get("group")).Select(
                  gr => new Tuple<LocalizedItem, IEnumerable<XElement>>(
                      LocalizedMetadata.GetLocalizedMetadataFieldGroupItem(gr.Attribute(XName.Get("name")).Value),
                      gr.Elements(XName.Get("field")))));

            // Appended after the default groups, so when a name occurs in both, de-duplication
            // keeps the default group's wrapper.
            foreach (Tuple<LocalizedItem, IEnumerable<XElement>> item in additionalGroupsFields)
                metadataGroupsFields.Add(item);


            LocalizedItem favorites = LocalizedMetadata.GetLocalizedMetadataFieldGroupItem("Favorites");
            LocalizedItem all = LocalizedMetadata.GetLocalizedMetadataFieldGroupItem("All");

            List<SelectorFieldWrapper> localized_metadata_fields = metadataGroupsFields
                 .SelectMany(gr => gr.Item2, (gr, f) =>
                       new { gr, f })
                 // get field names
                 .Select(a => new
                 {
                     a,
                     name = a.f.Attribute(XName.Get("name")).Value
                 })
                 // map field names to its respective metadata groups
                 .Select(a => new
                 {
                     a,
                     groups = metadataFavoriteFields.Contains(a.name)
                                     ? new[] { all, favorites, a.a.gr.Item1 }
                                     : new[] { all, a.a.gr.Item1 }
                 })
                 .Select(a => new SelectorFieldWrapper(
                                    LocalizedMetadata.GetLocalizedMetadataFieldItem(a.a.name),
                                    a.groups
                 )).ToList();

            List<SelectorFieldWrapper> metadataFields = new List<SelectorFieldWrapper>();
            List<string> uniqueNames = new List<string>();
            foreach (SelectorFieldWrapper field in localized_metadata_fields)
            {
                if (!uniqueNames.Contains(field.Field.Name.ToString()))
                {
                    metadataFields.Add(field);
                    uniqueNames.Add(field.Field.Name.ToString());
                }
            }
            SortedPropertiesView = new ListCollectionView(metadataFields);
            SortedPropertiesView.CustomSort = new FieldSorter(ListSortDirection.Ascending);
            UnsortedPropertiesView = new ListCollectionView(localized_metadata_fields);
            UnsortedPropertiesView.CustomSort = null;


            // The constructor receives the same de-duplicated list that backs
            // SortedPropertiesView.
            return new FieldChooserWindow(metadataFields)
            {
                CopyPasteVisible = single_selection,
                Properties = SortedPropertiesView
            };
        }

        /// <summary>
        /// Like the selected_group overload, except that no group is excluded and favorite tags are
        /// stripped from repeated entries before de-duplication.
        /// </summary>
        public static FieldChooserWindow GetMetadataSelectorWindow(MetaDataStorage metaDataStorage)
        {
            #region get all available metada fields
            if (metaDataStorage == null)
                return null;

            var defaultGroupsFields = new List<Tuple<LocalizedItem, IEnumerable<XElement>>>(metaDataStorage.DefaultFieldsMetaData.Elements(XName.Get("group")).Select(
                   gr => new Tuple<LocalizedItem, IEnumerable<XElement>>(
                       LocalizedMetadata.GetLocalizedMetadataFieldGroupItem(gr.Attribute(XName.Get("name")).Value),
                       gr.Elements(XName.Get("field")))));




            // Copies the default groups so that appending the additional groups leaves
            // defaultGroupsFields unchanged.
            var metadataGroupsFields = new List<Tuple<LocalizedItem, IEnumerable<XElement>>>(defaultGroupsFields);



            var metadataFavoriteFields = new HashSet<string>(
                                            metaDataStorage.FavoriteFieldsMetaData.Descendants(XName.Get("field")).
                                            Select(f => f.Attribute(XName.Get("name")).Value));


            var additionalGroupsFields = new List<Tuple<LocalizedItem, IEnumerable<XElement>>>(metaDataStorage.AdditionalFieldsMetaData.Elements(XName.Get("group")).Select(
                  gr => new Tuple<LocalizedItem, IEnumerable<XElement>>(
                      LocalizedMetadata.GetLocalizedMetadataFieldGroupItem(gr.Attribute(XName.Get("name")).Value),
                      gr.Elements(XName.Get("field")))));

            foreach (Tuple<LocalizedItem, IEnumerable<XElement>> additionalGroup in additionalGroupsFields)
                metadataGroupsFields.Add(additionalGroup);


            LocalizedItem favorites = LocalizedMetadata.GetLocalizedMetadataFieldGroupItem("Favorites");
            LocalizedItem all = LocalizedMetadata.GetLocalizedMetadataFieldGroupItem("All");

            List<SelectorFieldWrapper> localized_metadata_fields = metadataGroupsFields
                 .SelectMany(gr => gr.Item2, (gr, f) =>
                       new { gr, f })
                 // get field names
                 .Select(a => new
                 {
                     a,
                     name = a.f.Attribute(XName.Get("name")).Value
                 })
                 // map field names to its respective metadata groups
                 .Select(a => new
                 {
                     a,
                     groups = metadataFavoriteFields.Contains(a.name)
                                     ? new[] { all, favorites, a.a.gr.Item1 }
                                     : new[] { all, a.a.gr.Item1 }
                 })
                 .Select(a => new SelectorFieldWrapper(
                                    LocalizedMetadata.GetLocalizedMetadataFieldItem(a.a.name),
                                    a.groups
                 )).ToList();

            // Every wrapper this call changes is a later duplicate, and the loop below drops
            // those. Its effect therefore shows only in UnsortedPropertiesView, where a favorite
            // field then falls under Favorites only once.
            CleanupFavoriteDuplicates(localized_metadata_fields);

            List<SelectorFieldWrapper> metadataFields = new List<SelectorFieldWrapper>();
            List<string> uniqueNames = new List<string>();
            foreach (SelectorFieldWrapper field in localized_metadata_fields)
            {
                if (!uniqueNames.Contains(field.Field.Name.ToString()))
                {
                    metadataFields.Add(field);
                    uniqueNames.Add(field.Field.Name.ToString());
                }
            }

            SortedPropertiesView = new ListCollectionView(metadataFields);
            SortedPropertiesView.CustomSort = new FieldSorter(ListSortDirection.Ascending);
            UnsortedPropertiesView = new ListCollectionView(localized_metadata_fields);
            UnsortedPropertiesView.CustomSort = null;

            var groupDescription = new SelectorFieldGroupDescription();

            groupDescription.GroupNames.Add(all);
            groupDescription.GroupNames.Add(favorites);

            foreach (var mGrField in metadataGroupsFields.OrderBy(a => (a.Item1.LocalizedName == null) ? a.Item1.Name : a.Item1.LocalizedName))
                groupDescription.GroupNames.Add(mGrField.Item1);
            UnsortedPropertiesView.GroupDescriptions.Add(groupDescription);
            SortedPropertiesView.GroupDescriptions.Add(groupDescription);
            #endregion

            return new FieldChooserWindow
            {
                Properties = SortedPropertiesView
            };
        }

        /// <summary>
        /// Wraps caller-supplied items with one group each and shows the items group before the
        /// metadata group. Nothing is read from XML, so there are no All or Favorites groups.
        /// </summary>
        public static FieldChooserWindow GetSelectorWindow(LocalizedItem metadataGroup, IEnumerable<LocalizedItem> metadataFields, LocalizedItem itemsGroup, IEnumerable<LocalizedItem> items)
        {
            #region get available fields
            IEnumerable<SelectorFieldWrapper> localized_metadata_fields = metadataFields.Select(field => new SelectorFieldWrapper(field, new[] { metadataGroup }));

            IEnumerable<SelectorFieldWrapper> localized_items_props = items.Select(i => new SelectorFieldWrapper(i, new[] { itemsGroup }));

            // Union drops wrappers that compare equal under SelectorFieldWrapper's default
            // equality and keeps first-seen order, with metadata fields ahead of items.
            List<SelectorFieldWrapper> metadataFieldsSelection = localized_metadata_fields.Union(localized_items_props).ToList();



            // the view of all, original, unsorted properties
            UnsortedPropertiesView = new ListCollectionView(metadataFieldsSelection);
            // Unlike the metadata builders, both views here share one list, so neither holds
            // entries the other lacks.
            UnsortedPropertiesView.CustomSort = null;

            // the view of all, sorted properties
            SortedPropertiesView = new ListCollectionView(metadataFieldsSelection);
            SortedPropertiesView.CustomSort = new FieldSorter(ListSortDirection.Ascending);


            var groupDescription = new SelectorFieldGroupDescription();

            // displayed in this order
            groupDescription.GroupNames.Add(itemsGroup);
            groupDescription.GroupNames.Add(metadataGroup);

            // The views are new and have no descriptions yet; the Clear calls ensure each view
            // ends up with exactly one.
            UnsortedPropertiesView.GroupDescriptions.Clear();
            UnsortedPropertiesView.GroupDescriptions.Add(groupDescription);
            SortedPropertiesView.GroupDescriptions.Clear();
            SortedPropertiesView.GroupDescriptions.Add(groupDescription);
            #endregion
            return new FieldChooserWindow
            {
                Properties = SortedPropertiesView
            };
        }

        /// <summary>
        /// For every field name, the first wrapper keeps its Favorites tag, and later wrappers with
        /// the same name lose it. The list is changed in place.
        /// </summary>
        private static void CleanupFavoriteDuplicates(List<SelectorFieldWrapper> metadataFields)
        {
            LocalizedItem favorites = LocalizedMetadata.GetLocalizedMetadataFieldGroupItem("Favorites");
            SelectorFieldWrapper[] metadata_temp = metadataFields.ToArray();

            for (int i = 0; i < metadataFields.Count; i++)
            {
                SelectorFieldWrapper field_wrapper = metadataFields[i];

                for (int j = i + 1; j < metadataFields.Count; j++)
                {
                    // Only wrappers built as favorites carry three groups, so entries with two
                    // groups are skipped. In the earlier example, the Extra entry for Title
                    // becomes [All, Extra].
                    if (metadataFields[j].Groups.Count() > 2)
                    {
                        if (metadataFields[j].Field.Name.Equals(field_wrapper.Field.Name))
                        {
                            List<LocalizedItem> groups = new List<LocalizedItem>();
                            foreach (LocalizedItem group in metadataFields[j].Groups)
                            {
                                // Matches the group's Name text against the literal "Favorites"
                                // without regard to case, rather than comparing against the
                                // favorites item fetched above.
                                if (!(group.Name as string).Equals("Favorites", StringComparison.OrdinalIgnoreCase))
                                    groups.Add(group);
                            }
                            // Replaces the array on the shared wrapper object itself, so any list
                            // that holds this wrapper sees the change.
                            metadataFields[j].Groups = groups.ToArray();
                        }
                    }
                }
            }
        }
    }
}
