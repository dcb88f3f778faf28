/*
 * Builds one shared static list of property edit descriptors for a zone's property dialog and
 * hands out array copies of it. The static constructor fills the list once: three private methods
 * append descriptors for the content, size-and-position and reflection categories.
 * UpdateNameAndDescription then sets each descriptor's display name and description from a
 * resource table, using keys formed as property name plus a suffix. Every derived provider reads
 * the same list, and the copies hold the same descriptor instances, so state set on a descriptor
 * is seen through every later array.
 */
using Daltemex.Moxie.PropertyEditor;
using Daltemex.Presentation.Controls;
using Daltemex.Presentation.Data;
using Daltemex.Presentation.Design.Resources;
using Daltemex.Presentation.Transitions;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Windows;
using System.Windows.Media;

namespace Daltemex.Presentation.Design
{
    /// <summary>
    /// Provides the property edit descriptors for BaseZone.
    /// </summary>
    public abstract class BaseZonePropertyEditDescriptorProvider : PropertyEditDescriptorProvider
    {
        #region --statics--
        /// <summary>
        /// The suffixes are appended to a property name to form the resource key, so "Reflection"
        /// becomes "ReflectionDisplayName" and "ReflectionDescription".
        /// </summary>
        private const string ResourceDisplayNameSuffix = "DisplayName";
        private const string ResourceDescriptionSuffix = "Description";

        /// <summary>
        /// One list is shared by all instances and derived types; outside the static constructor
        /// the shown code only reads it.
        /// </summary>
        private static readonly List<IPropertyEditDescriptor> _List;

        static BaseZonePropertyEditDescriptorProvider()
        {
            // The capacity of 30 is only an initial size; the build adds 19 descriptors (11
            // content, 4 size-and-position, 4 reflection), and the list would grow past 30 if
            // needed.
            _List = new List<IPropertyEditDescriptor>(30);
            // The static constructor runs before the type is first used, so the list is complete,
            // with names and descriptions filled, before any OnGetPropertyEditDescriptors call.
            BuildList();
        }

        #endregion //--statics--

        #region --construction--

        /// <summary>
        /// Properties of BaseZonePropertyEditDescriptorProvider. This class resolved for Getting localized values for PropertyEditDescriptor.
        /// </summary>
        protected BaseZonePropertyEditDescriptorProvider() { }

        #endregion //--construction--

        #region --interface / protected methods--        
        /// <summary>
        /// This method gets display name of a property.
        /// </summary>
        /// <param name="propName">Property name thats display name is required.</param>
        /// <returns>Display name of the property.</returns>
        protected static string GetDisplayName(string propName)
        {
            // InvariantCulture keeps the key independent of the current culture, so "Left" always
            // becomes "LeftDisplayName"; ResourceManager.GetString picks the localized text for
            // the current UI culture and returns null when no entry has that key.
            string strResourceDisplayName = string.Format(CultureInfo.InvariantCulture, "{0}{1}", propName, ResourceDisplayNameSuffix);
            return PropertyDialogPropEditDescriptorResources.ResourceManager.GetString(strResourceDisplayName);
        }

        /// <summary>
        /// Specifies description of a property.
        /// </summary>
        /// <param name="propName">Property name thats description is required.</param>
        /// <returns>Description of the property</returns>
        protected static string GetDescription(string propName)
        {
            // Same lookup as GetDisplayName but with the Description suffix, so "Width" reads the
            // "WidthDescription" entry, or null if there is none.
            string strResourceDescriptionName = string.Format(CultureInfo.InvariantCulture, "{0}{1}", propName, ResourceDescriptionSuffix);
            return PropertyDialogPropEditDescriptorResources.ResourceManager.GetString(strResourceDescriptionName);
        }
        #endregion //--interface / protected methods--

        #region ---overrides--
        /// <summary>
        /// Returns array of Properties to be displayed on property dialog
        /// </summary>
        protected override IPropertyEditDescriptor[] OnGetPropertyEditDescriptors()
        {
            // ToArray gives each caller a new array, so adding or removing items in it leaves the
            // shared list intact, but the elements are the same descriptor objects held in the
            // list.
            return _List.ToArray();
        }
        #endregion ---overrides--

        #region --private methods--

        /// <summary>
        /// The order matters: UpdateNameAndDescription only fills items already in the list, so any
        /// descriptor appended after it would keep no display name or description. The order of the
        /// Add calls also sets the order of the list and the returned array.
        /// </summary>
        private static void BuildList()
        {
            AddContent(_List);
            AddSizPosition(_List);
            AddReflection(_List);
            UpdateNameAndDescription(_List);
        }

        //Reflection
        private static void AddReflection(List<IPropertyEditDescriptor> list)
        {          
            // The Reflection descriptor is the boolean switch; its name matches the case handled
            // in BaseZonePropertiesEnableDisableHandler, which turns the three descriptors below
            // on or off when it changes. SortKey values start again at 100000 in each group and
            // step by 10000, so the same key appears in different categories.
            PropertyEditDescriptor item = new PropertyEditDescriptor("Reflection") { CategoryLocator = CategorySettings.ReflectionCategoryLocator, SortKey = 100000, PropertyType = typeof(bool), IsBindable = true };
            list.Add(item);

            // These three names must match the handler's reflection name list (compared ignoring
            // case) for the enable and disable switching to reach them.
            item = new PropertyEditDescriptor("ReflectionTransparency") { CategoryLocator = CategorySettings.ReflectionCategoryLocator, SortKey = 110000, PropertyType = typeof(double), IsBindable = true, EditorTypeName = "Charting.Double.NewStyle" };
            list.Add(item);

            item = new PropertyEditDescriptor("ReflectionHeight") { CategoryLocator = CategorySettings.ReflectionCategoryLocator, SortKey = 120000, PropertyType = typeof(double), IsBindable = true, EditorTypeName = "Charting.Double.NewStyle" };
            list.Add(item);

            item = new PropertyEditDescriptor("ReflectionDistance") { CategoryLocator = CategorySettings.ReflectionCategoryLocator, SortKey = 130000, PropertyType = typeof(double), IsBindable = true, EditorTypeName = "Charting.Double.NewStyle" };
            list.Add(item);
        }

        //SizePosition
        private static void AddSizPosition(List<IPropertyEditDescriptor> list)
        {
            // Left and Top use a different editor type name than Width and Height below, which
            // share the plain double editor with the reflection values.
            PropertyEditDescriptor item = new PropertyEditDescriptor("Left") { CategoryLocator = CategorySettings.SizePositionCategoryLocator, SortKey = 100000, PropertyType = typeof(double), IsBindable = true, EditorTypeName = "Charting.DoublePositiveNegative.NewStyle" };
            list.Add(item);

            item = new PropertyEditDescriptor("Top") { CategoryLocator = CategorySettings.SizePositionCategoryLocator, SortKey = 110000, PropertyType = typeof(double), IsBindable = true, EditorTypeName = "Charting.DoublePositiveNegative.NewStyle" };
            list.Add(item);

            item = new PropertyEditDescriptor("Width") { CategoryLocator = CategorySettings.SizePositionCategoryLocator, SortKey = 120000, PropertyType = typeof(double), IsBindable = true, EditorTypeName = "Charting.Double.NewStyle" };
            list.Add(item);

            item = new PropertyEditDescriptor("Height") { CategoryLocator = CategorySettings.SizePositionCategoryLocator, SortKey = 130000, PropertyType = typeof(double), IsBindable = true, EditorTypeName = "Charting.Double.NewStyle" };
            list.Add(item);
        }

        //Content
        private static void AddContent(List<IPropertyEditDescriptor> list)
        {
            // BeginTime, Duration, Name and DataRange, like ZoneEffect and the two transitions at
            // the end, leave IsBindable unset, while Background through OpacityBrush set it to
            // true.
            PropertyEditDescriptor item = new PropertyEditDescriptor("BeginTime") { CategoryLocator = CategorySettings.ContentCategoryLocator, SortKey = 100000, PropertyType = typeof(TimeSpan), EditorTypeName = "TimeSpanEditor.NewStyle" };
            list.Add(item);

            item = new PropertyEditDescriptor("Duration") { CategoryLocator = CategorySettings.ContentCategoryLocator, SortKey = 110000, PropertyType = typeof(Duration), EditorTypeName = "DurationEditor.NewStyle" };
            list.Add(item);

            item = new PropertyEditDescriptor("Name") { CategoryLocator = CategorySettings.ContentCategoryLocator, SortKey = 120000, PropertyType = typeof(string), EditorTypeName = "BaseZone.NameEditor.NewStyle" };
            list.Add(item);

            item = new PropertyEditDescriptor("DataRange") { CategoryLocator = CategorySettings.ContentCategoryLocator, SortKey = 130000, PropertyType = typeof(IDataReference), EditorTypeName = "DataRangeEditor.NewStyle" };
            list.Add(item);

            // Background gives no EditorTypeName, like the Reflection switch, so only its Brush
            // property type describes how it is edited.
            item = new PropertyEditDescriptor("Background") { CategoryLocator = CategorySettings.ContentCategoryLocator, SortKey = 140000, PropertyType = typeof(Brush), IsBindable = true };
            list.Add(item);

            item = new PropertyEditDescriptor("RotationAngle") { CategoryLocator = CategorySettings.ContentCategoryLocator, SortKey = 150000, PropertyType = typeof(double), IsBindable = true, EditorTypeName = "Charting.Rotation.NewStyle" };
            list.Add(item);

            item = new PropertyEditDescriptor("Transparency") { CategoryLocator = CategorySettings.ContentCategoryLocator, SortKey = 160000, PropertyType = typeof(double), IsBindable = true, EditorTypeName = "Charting.Double.NewStyle" };
            list.Add(item);

            item = new PropertyEditDescriptor("OpacityBrush") { CategoryLocator = CategorySettings.ContentCategoryLocator, SortKey = 170000, PropertyType = typeof(IMediaSelector), IsBindable = true, EditorTypeName = "OpacityMaskEditor.NewStyle" };
            list.Add(item);

            item = new PropertyEditDescriptor("ZoneEffect") { CategoryLocator = CategorySettings.ContentCategoryLocator, SortKey = 180000, PropertyType = typeof(ZoneEffect), EditorTypeName = "EffectEditor.NewStyle" };
            list.Add(item);

            item = new PropertyEditDescriptor("TransitionIn") { CategoryLocator = CategorySettings.ContentCategoryLocator, SortKey = 190000, PropertyType = typeof(Transition), EditorTypeName = "TransitionEditor.NewStyle" };
            list.Add(item);

            // TransitionIn and TransitionOut share type and editor name and differ only in name
            // and sort key, so each reads its own resource entries.
            item = new PropertyEditDescriptor("TransitionOut") { CategoryLocator = CategorySettings.ContentCategoryLocator, SortKey = 200000, PropertyType = typeof(Transition), EditorTypeName = "TransitionEditor.NewStyle" };
            list.Add(item);
        }

        /// <summary>
        /// Fills localized name and description for each property in specified list.
        /// </summary>
        /// <param name="list">List to fill Name and Description for each item.</param>
        protected static void UpdateNameAndDescription(List<IPropertyEditDescriptor> list)
        {
            // Each descriptor's Name is the stem of its resource keys, and a missing entry leaves
            // that text null. Because the method is protected and static, derived providers can
            // run it on lists of their own.
            foreach (var item in list)
            {
                item.DisplayName = GetDisplayName(item.Name);
                item.Description = GetDescription(item.Name);
            }
        }

        #endregion


    }
}
