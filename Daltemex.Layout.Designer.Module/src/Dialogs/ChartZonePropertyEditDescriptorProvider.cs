/*
 * Builds the property-editor descriptors that a designer dialog shows for a ChartZone, and trims
 * them to match a chart type or an axis. A static constructor fills one shared list with
 * appearance, data-point and constant-line entries a single time. OnGetPropertyEditDescriptors
 * puts those entries first and then appends the base provider's entries. Axis descriptors are
 * built fresh on every request: each call picks a category for the axis, adds axis-specific
 * entries, removes the entries that axis hides, and then loads each display name and description
 * from resources using a key tied to the axis. The public filter methods remove entries by name,
 * ignoring case, from arrays that callers pass in.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using Daltemex.Moxie.PropertyEditor;
using Daltemex.Presentation.ChartElements;
using Daltemex.Presentation.Design.Resources;
using Daltemex.Presentation.Zones;

namespace Daltemex.Presentation.Design.Dialogs
{
    /// <summary>
    /// Supplies ChartZone descriptors on top of the ones BaseZonePropertyEditDescriptorProvider
    /// gives, and exposes static helpers that the dialog can call without an instance.
    /// </summary>
    internal class ChartZonePropertyEditDescriptorProvider : BaseZonePropertyEditDescriptorProvider
    {
        #region Constants

        /// <summary>
        /// These suffixes are appended straight after a property name to form a resource key; for
        /// example, "FontSize" with the X display-name suffix looks up "FontSizeXDisplayName".
        /// Changing them means every matching resource entry must be renamed too.
        /// </summary>
        private const string ResourceXAxisDisplayNameSuffix = "XDisplayName";
        private const string ResourceXAxisDescriptionSuffix = "XDescription";
        private const string ResourceYAxisDisplayNameSuffix = "YDisplayName";
        private const string ResourceYAxisDescriptionSuffix = "YDescription";

        #endregion

        #region Static Variables

        /// <summary>
        /// Shared by every instance and filled only by the static constructor. It holds 18 entries:
        /// 6 appearance, 8 data-point and 4 constant-line. Callers receive copies of this list, but
        /// the descriptor objects inside it are the same instances each time.
        /// </summary>
        private static readonly List<IPropertyEditDescriptor> _ChartList;

        #endregion

        #region Private Constructor(s)

        /// <summary>
        /// The CLR runs this once, before the first use of the type, so _ChartList is complete
        /// before any instance or static method reads it. The capacity of 30 is only an initial
        /// size and does not limit the list.
        /// </summary>
        static ChartZonePropertyEditDescriptorProvider()
        {
            _ChartList = new List<IPropertyEditDescriptor>(30);
            BuildList();
        }

        #endregion

        #region Public Properties

        /// <summary>
        /// Ties this provider to ChartZone, so it is the one chosen when the edited object's type
        /// is ChartZone.
        /// </summary>
        public override Type ForType
        {
            get { return typeof(ChartZone); }
        }

        #endregion

        #region Protected Methods

        /// <summary>
        /// Returns a new array on every call, so callers can reorder or trim it without touching
        /// _ChartList or the base provider's data.
        /// </summary>
        protected override IPropertyEditDescriptor[] OnGetPropertyEditDescriptors()
        {
            // Copies the references from the shared list into a new list. Adding the base entries
            // below therefore never grows the static list. The chart-specific entries come first,
            // in the order BuildList added them.
            var list = new List<IPropertyEditDescriptor>(_ChartList);
            // Base entries are added after the chart entries. If a base entry has the same name as
            // a chart entry, both stay in the result, because nothing here removes duplicates.
            list.AddRange(base.OnGetPropertyEditDescriptors());
            return list.ToArray();
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Thin public entry point to the chart-type filter. The returned array may be the same
        /// instance as allDescriptors when no exclusion rule applies.
        /// </summary>
        public static IPropertyEditDescriptor[] FilterChartAppearancePropertyDescriptors(IPropertyEditDescriptor[] allDescriptors, ChartZone zone)
        {
            return FilterChartAppearancePropertyDescriptorsInternal(allDescriptors, zone);
        }

        /// <summary>
        /// Removes the entries that the given axis does not show. An AxisType other than X or Y
        /// returns the input array unchanged.
        /// </summary>
        public static IPropertyEditDescriptor[] FilterAxisPropertyDescriptors(IPropertyEditDescriptor[] allDescriptors, ChartZone zone, AxisType axisType)
        {
            return FilterAxisPropertyDescriptorsInternal(allDescriptors, axisType);
        }

        /// <summary>
        /// Builds a new, already filtered and labelled set of axis descriptors on each call.
        /// Changing their display names therefore cannot affect earlier results.
        /// </summary>
        public static IPropertyEditDescriptor[] GetAxisPropertyDescriptors(ChartZone zone, AxisType axisType)
        {
            return CreateChartAxisPropertyDescriptors(axisType);
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Adds the three groups in a fixed order, so the entries sit in the shared list in that
        /// order before any SortKey-based ordering is applied elsewhere.
        /// </summary>
        private static void BuildList()
        {
            AddChartAppearance(_ChartList);
            AddChartDataPoints(_ChartList);
            AddChartConstantLine(_ChartList);

            // Runs only after all three groups are added, so it sees every entry in the shared
            // list.
            UpdateNameAndDescription(_ChartList);
        }

        /// <summary>
        /// Adds six entries under the "ChartAppearance" category. Their SortKey values rise from
        /// 100000 to 240000 in the order they are added. FilterChartAppearancePropertyDescriptors
        /// later removes some of them by name for certain chart types, so renaming an entry here
        /// means changing the exclusion lists too.
        /// </summary>
        private static void AddChartAppearance(List<IPropertyEditDescriptor> list)
        {
            var typeString = typeof(string);
            var typeBool = typeof(bool);

            // Palette is stored as a string and edited through a named editor rather than being
            // picked by its type.
            var ped = new PropertyEditDescriptor("Palette")
                {
                    CategoryLocator = "ChartAppearance",
                    SortKey = 100000,
                    PropertyType = typeString,
                    IsBindable = true,
                    EditorTypeName = "Charting.PaletteEditor.NewStyle"
                };
            list.Add(ped);

            ped = new PropertyEditDescriptor("AreaStyle")
            {
                CategoryLocator = "ChartAppearance",
                SortKey = 190000,
                PropertyType = typeof(AreaRenderStyle),
                IsBindable = true,
                EditorTypeName = "Charting.AreaRenderStyle"
            };
            list.Add(ped);

            ped = new PropertyEditDescriptor("BarStyle")
            {
                CategoryLocator = "ChartAppearance",
                SortKey = 200000,
                PropertyType = typeof(BarRenderStyle),
                IsBindable = true,
                EditorTypeName = "Charting.BarRenderStyle"
            };
            list.Add(ped);

            ped = new PropertyEditDescriptor("LineStyle")
            {
                CategoryLocator = "ChartAppearance",
                SortKey = 210000,
                PropertyType = typeof(LineRenderStyle),
                IsBindable = true,
                EditorTypeName = "Charting.LineRenderStyle"
            };
            list.Add(ped);

            // FunnelStyle is the only appearance entry with IsBindable set to false.
            ped = new PropertyEditDescriptor("FunnelStyle")
            {
                CategoryLocator = "ChartAppearance",
                SortKey = 230000,
                PropertyType = typeof(FunnelRenderStyle),
                IsBindable = false,
                EditorTypeName = "Charting.FunnelRenderStyle"
            };
            list.Add(ped);

            // ShowGrid names no EditorTypeName, so its editor is left to whatever the property
            // type bool resolves to.
            ped = new PropertyEditDescriptor("ShowGrid")
            {
                CategoryLocator = "ChartAppearance",
                SortKey = 240000,
                PropertyType = typeBool,
                IsBindable = true
            };
            list.Add(ped);
        }
        
        /// <summary>
        /// Adds eight entries under "ChartDataPoints". PointMarkerStyle has no group. The seven
        /// label entries share the PointLables group name, which is read from resources once and
        /// used for all of them. Their SortKeys go from 110000 to 180000, with no entry at 140000.
        /// </summary>
        private static void AddChartDataPoints(List<IPropertyEditDescriptor> list)
        {
            // Reading the resource once keeps the group name identical for every label entry, so
            // they appear together under one group.
            var labelsGroupName = PropertyDialogGroupNameResource.PointLables;

            var typeBool = typeof(bool);
            var typeBrush = typeof(Brush);

            //Point Markers
            var ped = new PropertyEditDescriptor("PointMarkerStyle")
            {
                CategoryLocator = "ChartDataPoints",
                SortKey = 100000,
                PropertyType = typeof(PointMarkerRenderStyle),
                IsBindable = true,
                EditorTypeName = "Charting.PointMarkerRenderStyle"
            };
            list.Add(ped);

            //Point Lables

            ped = new PropertyEditDescriptor("ShowPointLabels")
            {
                CategoryLocator = "ChartDataPoints",
                GroupName = labelsGroupName,
                SortKey = 110000,
                PropertyType = typeBool,
                IsBindable = true
            };
            list.Add(ped);

            ped = new PropertyEditDescriptor("DataPointLabelFontFamily")
            {
                CategoryLocator = "ChartDataPoints",
                GroupName = labelsGroupName,
                SortKey = 120000,
                PropertyType = typeof(FontFamily),
                IsBindable = true,
                EditorTypeName = "Charting.FontFamily.NewStyle"
            };
            list.Add(ped);

            ped = new PropertyEditDescriptor("DataPointLabelFontSize")
            {
                CategoryLocator = "ChartDataPoints",
                GroupName = labelsGroupName,
                SortKey = 130000,
                PropertyType = typeof(double),
                IsBindable = true,
                EditorTypeName = "Charting.FontSize.NewStyle"
            };
            list.Add(ped);

            ped = new PropertyEditDescriptor("DataPointLabelFontStyle")
            {
                CategoryLocator = "ChartDataPoints",
                GroupName = labelsGroupName,
                SortKey = 150000,
                PropertyType = typeof(FontStyle),
                IsBindable = true,
                EditorTypeName = "Charting.FontStyle.NewStyle"
            };
            list.Add(ped);

            ped = new PropertyEditDescriptor("DataPointLabelFontWeight")
            {
                CategoryLocator = "ChartDataPoints",
                GroupName = labelsGroupName,
                SortKey = 160000,
                PropertyType = typeof(FontWeight),
                IsBindable = true,
                EditorTypeName = "Charting.FontWeight.NewStyle"
            };
            list.Add(ped);

            ped = new PropertyEditDescriptor("DataPointLabelForeground")
            {
                CategoryLocator = "ChartDataPoints",
                GroupName = labelsGroupName,
                SortKey = 170000,
                PropertyType = typeBrush,
                IsBindable = true
            };
            list.Add(ped);

            ped = new PropertyEditDescriptor("DataPointLabelBackground")
            {
                CategoryLocator = "ChartDataPoints",
                GroupName = labelsGroupName,
                SortKey = 180000,
                PropertyType = typeBrush,
                IsBindable = true
            };
            list.Add(ped);
        }

        /// <summary>
        /// Adds four entries under "ChartConstantLine", with SortKeys from 200000 to 230000 and no
        /// group name. Only Value and Thickness name a custom editor.
        /// </summary>
        private static void AddChartConstantLine(List<IPropertyEditDescriptor> list)
        {
            //ConstantLine

            var ped = new PropertyEditDescriptor("ShowLine")
            {
                CategoryLocator = "ChartConstantLine",
                SortKey = 200000,
                PropertyType = typeof(bool),
                IsBindable = true
            };
            list.Add(ped);

            ped = new PropertyEditDescriptor("Value")
            {
                CategoryLocator = "ChartConstantLine",
                SortKey = 210000,
                PropertyType = typeof(double),
                IsBindable = true,
                EditorTypeName = "Charting.DoublePositiveNegative.NewStyle"
            };
            list.Add(ped);

            ped = new PropertyEditDescriptor("Brush")
            {
                CategoryLocator = "ChartConstantLine",
                SortKey = 220000,
                PropertyType = typeof(Brush),
                IsBindable = true
            };
            list.Add(ped);

            ped = new PropertyEditDescriptor("Thickness")
            {
                CategoryLocator = "ChartConstantLine",
                SortKey = 230000,
                PropertyType = typeof(double),
                IsBindable = true,
                EditorTypeName = "Charting.Double.NewStyle"
            };
            list.Add(ped);
        }

        /// <summary>
        /// Fills the given list with label entries grouped under AxisLabels, plus Step and MaxValue
        /// without a group, all in the shared "ChartAxis" category. Unlike
        /// CreateChartAxisPropertyDescriptors, it applies no axis-specific category, filtering or
        /// resource names.
        /// </summary>
        private static void AddChartAxis(List<IPropertyEditDescriptor> list)
        {
            var labelsGroupName = PropertyDialogGroupNameResource.AxisLabels;
            const string axisCategoryName = "ChartAxis";

            //Axis Labels

            var ped = new PropertyEditDescriptor("ShowLabels")
            {
                CategoryLocator = axisCategoryName,
                GroupName = labelsGroupName,
                SortKey = 110000,
                PropertyType = typeof(bool),
                IsBindable = true
            };
            list.Add(ped);

            ped = new PropertyEditDescriptor("FontFamily")
            {
                CategoryLocator = axisCategoryName,
                GroupName = labelsGroupName,
                SortKey = 120000,
                PropertyType = typeof(FontFamily),
                IsBindable = true,
                EditorTypeName = "Charting.FontFamily.NewStyle"
            };
            list.Add(ped);

            ped = new PropertyEditDescriptor("FontSize")
            {
                CategoryLocator = axisCategoryName,
                GroupName = labelsGroupName,
                SortKey = 130000,
                PropertyType = typeof(double),
                IsBindable = true,
                EditorTypeName = "Charting.FontSize.NewStyle"
            };
            list.Add(ped);

            ped = new PropertyEditDescriptor("FontStyle")
            {
                CategoryLocator = axisCategoryName,
                GroupName = labelsGroupName,
                SortKey = 140000,
                PropertyType = typeof(FontStyle),
                IsBindable = true,
                EditorTypeName = "Charting.FontStyle.NewStyle"
            };
            list.Add(ped);

            ped = new PropertyEditDescriptor("FontWeight")
            {
                CategoryLocator = axisCategoryName,
                GroupName = labelsGroupName,
                SortKey = 160000,
                PropertyType = typeof(FontWeight),
                IsBindable = true,
                EditorTypeName = "Charting.FontWeight.NewStyle"
            };
            list.Add(ped);

            ped = new PropertyEditDescriptor("Foreground")
            {
                CategoryLocator = axisCategoryName,
                GroupName = labelsGroupName,
                SortKey = 170000,
                PropertyType = typeof(Brush),
                IsBindable = true
            };
            list.Add(ped);

            ped = new PropertyEditDescriptor("LabelRotation")
            {
                CategoryLocator = axisCategoryName,
                GroupName = labelsGroupName,
                SortKey = 180000,
                PropertyType = typeof(double),
                IsBindable = true,
                EditorTypeName = "Charting.Rotation.NewStyle"
            };
            list.Add(ped);

            ped = new PropertyEditDescriptor("LabelFormat")
            {
                CategoryLocator = axisCategoryName,
                GroupName = labelsGroupName,
                SortKey = 190000,
                PropertyType = typeof(string),
                IsBindable = true,
                EditorTypeName = "Charting.AxisLableFormat.NewStyle"
            };
            list.Add(ped);

            ped = new PropertyEditDescriptor("Step")
            {
                CategoryLocator = axisCategoryName,
                SortKey = 250000,
                PropertyType = typeof(int),
                EditorTypeName = "Charting.Int.GreatherThan0NewStyle"
            };
            list.Add(ped);

            ped = new PropertyEditDescriptor("MaxValue")
            {
                CategoryLocator = axisCategoryName,
                SortKey = 260000,
                PropertyType = typeof(string)
            };
            list.Add(ped);
        }
        
        /// <summary>
        /// Builds the descriptors for one axis. The steps are: choose the category, add eight label
        /// entries and Step, add Origin, MaxValue and MinValue only for the Y axis, filter the
        /// result, then load names and descriptions. For the X axis the result has 8 entries
        /// (LabelFormat is removed). For the Y axis it has 11 (Step is removed and three entries
        /// are added).
        /// </summary>
        private static IPropertyEditDescriptor[] CreateChartAxisPropertyDescriptors(AxisType axisType)
        {
            var list = new List<IPropertyEditDescriptor>(20);
            var labelsGroupName = PropertyDialogGroupNameResource.AxisLabels;

            // Any other AxisType keeps the generic "ChartAxis" category. The two checks below only
            // override it for X and Y.
            var axisCategoryName = "ChartAxis";

            if (axisType == AxisType.XDimension)
            {
                axisCategoryName = "ChartAxisXPrimary";
            }

            if (axisType == AxisType.YDimension)
            {
                axisCategoryName = "ChartAxisYPrimary";
            }

            //Axis Labels

            var ped = new PropertyEditDescriptor("ShowLabels")
            {
                CategoryLocator = axisCategoryName,
                GroupName = labelsGroupName,
                SortKey = 110000,
                PropertyType = typeof(bool),
                IsBindable = true
            };
            list.Add(ped);

            ped = new PropertyEditDescriptor("FontFamily")
            {
                CategoryLocator = axisCategoryName,
                GroupName = labelsGroupName,
                SortKey = 120000,
                PropertyType = typeof(FontFamily),
                IsBindable = true,
                EditorTypeName = "Charting.FontFamily.NewStyle"
            };
            list.Add(ped);

            ped = new PropertyEditDescriptor("FontSize")
            {
                CategoryLocator = axisCategoryName,
                GroupName = labelsGroupName,
                SortKey = 130000,
                PropertyType = typeof(double),
                IsBindable = true,
                EditorTypeName = "Charting.FontSize.NewStyle"
            };
            list.Add(ped);

            ped = new PropertyEditDescriptor("FontStyle")
            {
                CategoryLocator = axisCategoryName,
                GroupName = labelsGroupName,
                SortKey = 140000,
                PropertyType = typeof(FontStyle),
                IsBindable = true,
                EditorTypeName = "Charting.FontStyle.NewStyle"
            };
            list.Add(ped);

            ped = new PropertyEditDescriptor("FontWeight")
            {
                CategoryLocator = axisCategoryName,
                GroupName = labelsGroupName,
                SortKey = 160000,
                PropertyType = typeof(FontWeight),
                IsBindable = true,
                EditorTypeName = "Charting.FontWeight.NewStyle"
            };
            list.Add(ped);

            ped = new PropertyEditDescriptor("Foreground")
            {
                CategoryLocator = axisCategoryName,
                GroupName = labelsGroupName,
                SortKey = 170000,
                PropertyType = typeof(Brush),
                IsBindable = true
            };
            list.Add(ped);

            ped = new PropertyEditDescriptor("LabelRotation")
            {
                CategoryLocator = axisCategoryName,
                GroupName = labelsGroupName,
                SortKey = 180000,
                PropertyType = typeof(double),
                IsBindable = true,
                EditorTypeName = "Charting.Rotation.NewStyle"
            };
            list.Add(ped);

            ped = new PropertyEditDescriptor("LabelFormat")
            {
                CategoryLocator = axisCategoryName,
                GroupName = labelsGroupName,
                SortKey = 190000,
                PropertyType = typeof(string),
                IsBindable = true,
                EditorTypeName = "Charting.AxisLableFormat.NewStyle"
            };
            list.Add(ped);

            ped = new PropertyEditDescriptor("Step")
            {
                CategoryLocator = axisCategoryName,
                SortKey = 250000,
                PropertyType = typeof(int),
                EditorTypeName = "Charting.Int.GreatherThan0NewStyle"
            };
            list.Add(ped);

            // These three entries exist only for the Y axis. They are added before filtering, and
            // the Y filter removes only Step, so all three stay in the result.
            if (axisType == AxisType.YDimension)
            {
                ped = new PropertyEditDescriptor("Origin")
                {
                    CategoryLocator = axisCategoryName,
                    GroupName = labelsGroupName,
                    SortKey = 210000,
                    PropertyType = typeof(string),
                    IsBindable = true
                };
                list.Add(ped);

                ped = new PropertyEditDescriptor("MaxValue")
                {
                    CategoryLocator = axisCategoryName,
                    GroupName = labelsGroupName,
                    SortKey = 260000,
                    PropertyType = typeof(string),
                    IsBindable = true
                };
                list.Add(ped);

                ped = new PropertyEditDescriptor("MinValue")
                {
                    CategoryLocator = axisCategoryName,
                    GroupName = labelsGroupName,
                    SortKey = 270000,
                    PropertyType = typeof(string),
                    IsBindable = true
                };

                list.Add(ped);
            }
            // Filtering here, rather than leaving it to callers, means the entries an axis hides
            // never reach UpdateXNamesAndDescription or the dialog.
            var listFilter = FilterAxisPropertyDescriptorsInternal(list.ToArray(), axisType);
            // Changes the filtered descriptors in place. This works because the filtered array
            // still holds the same descriptor objects created above, so the returned array carries
            // the new names.
            UpdateXNamesAndDescription(listFilter, axisType);
            return listFilter;
        }

        /// <summary>
        /// Names are compared without regard to case, so "maxvalue" is removed just like
        /// "MaxValue". The X axis drops LabelFormat and MaxValue, and the Y axis drops Step. Each
        /// check filters allDescriptors, not the result of the other check.
        /// </summary>
        private static IPropertyEditDescriptor[] FilterAxisPropertyDescriptorsInternal(IPropertyEditDescriptor[] allDescriptors, AxisType axisType)
        {
            // Defaulting to the input means any AxisType that is neither X nor Y gets back the
            // very same array instance, not a copy.
            var filtered = allDescriptors;

            if (axisType == AxisType.XDimension)
            {
                var excludeProperNames = new[]
                {
                    "LabelFormat",
                    "MaxValue"
                };
                // Where(...).ToArray() creates a new array, so the caller's allDescriptors array
                // is never changed. An empty input gives an empty result.
                Func<IPropertyEditDescriptor, bool> filterFunc = ped => !excludeProperNames.Contains(ped.Name, StringComparer.OrdinalIgnoreCase);
                filtered = allDescriptors.Where(filterFunc).ToArray();
            }

            if (axisType == AxisType.YDimension)
            {
                var excludeProperNames = new[]
                {
                    "Step"
                };
                Func<IPropertyEditDescriptor, bool> filterFunc = ped => !excludeProperNames.Contains(ped.Name, StringComparer.OrdinalIgnoreCase);
                filtered = allDescriptors.Where(filterFunc).ToArray();
            }

            return filtered;
        }

        /// <summary>
        /// Filters the appearance and data-point style entries according to the zone's chart type.
        /// A null zone, a ChartType without a value, or a chart type that no case lists returns the
        /// input array unchanged. For example, a Pie zone removes FunnelStyle, BarStyle, AreaStyle,
        /// PointMarkerStyle, LineStyle and ShowGrid, but keeps Palette.
        /// </summary>
        private static IPropertyEditDescriptor[] FilterChartAppearancePropertyDescriptorsInternal(IPropertyEditDescriptor[] allDescriptors, ChartZone zone)
        {
            // Every switch below filters from allDescriptors, not from this variable. A later
            // matching switch would therefore replace an earlier result instead of adding to it.
            // Each switch lists different chart types, so only the matching case decides the
            // outcome.
            var filtered = allDescriptors;

            // Checking HasValue first keeps the code from reading .Value on an empty nullable,
            // which would throw.
            if (zone != null && zone.ChartType.HasValue)
            {
                switch (zone.ChartType.Value)
                {
                    // Funnel charts keep FunnelStyle but hide the other styles and the grid.
                    case ChartType.HorizontalFunnel:
                    case ChartType.HorizontalFunnel100XAxis:
                    case ChartType.VerticalFunnel:
                    case ChartType.VerticalFunnel100YAxis:
                        {
                            var excludeProperNames = new[]
                            {
                                "BarStyle", "AreaStyle", "PointMarkerStyle", "LineStyle", "ShowGrid"
                            };
                            Func<IPropertyEditDescriptor, bool> filterFunc = ped => !excludeProperNames.Contains(ped.Name, StringComparer.OrdinalIgnoreCase);
                            filtered = allDescriptors.Where(filterFunc).ToArray();
                        }
                        break;
                    // Pie and doughnut charts hide every style entry and the grid, including
                    // FunnelStyle.
                    case ChartType.Pie:
                    case ChartType.Doughnut:
                        {
                            var excludeProperNames = new[]
                            {
                                "FunnelStyle", "BarStyle", "AreaStyle", "PointMarkerStyle", "LineStyle", "ShowGrid"
                            };
                            Func<IPropertyEditDescriptor, bool> filterFunc = ped => !excludeProperNames.Contains(ped.Name, StringComparer.OrdinalIgnoreCase);
                            filtered = allDescriptors.Where(filterFunc).ToArray();
                        }
                        break;
                }

                // The vertical bar, line and value types keep AreaStyle, LineStyle and ShowGrid,
                // but lose FunnelStyle, BarStyle and PointMarkerStyle.
                switch (zone.ChartType.Value)
                {
                    case ChartType.VerticalBar:
                    case ChartType.VerticalBar100YAxis:
                    case ChartType.VerticalLine:
                    case ChartType.VerticalLine100YAxis:
                    case ChartType.VerticalValue:
                    case ChartType.VerticalValue100YAxis:
                        {
                            var excludeProperNames = new[]
                            {
                                "FunnelStyle", "BarStyle", "PointMarkerStyle"
                            };
                            Func<IPropertyEditDescriptor, bool> filterFunc = ped => !excludeProperNames.Contains(ped.Name, StringComparer.OrdinalIgnoreCase);
                            filtered = allDescriptors.Where(filterFunc).ToArray();
                        }
                        break;
                }

                // The horizontal bar, line and value types keep BarStyle and ShowGrid, but lose
                // FunnelStyle, AreaStyle, LineStyle and PointMarkerStyle.
                switch (zone.ChartType.Value)
                {
                    case ChartType.HorizontalBar:
                    case ChartType.HorizontalBar100XAxis:
                    case ChartType.HorizontalLine:
                    case ChartType.HorizontalLine100XAxis:
                    case ChartType.HorizontalValue:
                    case ChartType.HorizontalValue100XAxis:
                        {
                            var excludeProperNames = new[]
                            {
                                "FunnelStyle", "AreaStyle", "LineStyle", "PointMarkerStyle"
                            };
                            Func<IPropertyEditDescriptor, bool> filterFunc = ped => !excludeProperNames.Contains(ped.Name, StringComparer.OrdinalIgnoreCase);
                            filtered = allDescriptors.Where(filterFunc).ToArray();
                        }
                        break;
                }

                // The line, percent-line and area types use the same exclusion list as the
                // horizontal group above, so BarStyle and ShowGrid remain.
                switch (zone.ChartType.Value)
                {
                    case ChartType.Line:
                    case ChartType.Line100XAxis:
                    case ChartType.PercentLine:
                    case ChartType.Area:
                    case ChartType.Area100XAxis:
                    case ChartType.PercentageArea:
                        {
                            var excludeProperNames = new[]
                            {
                                "FunnelStyle", "AreaStyle", "LineStyle", "PointMarkerStyle"
                            };
                            Func<IPropertyEditDescriptor, bool> filterFunc = ped => !excludeProperNames.Contains(ped.Name, StringComparer.OrdinalIgnoreCase);
                            filtered = allDescriptors.Where(filterFunc).ToArray();
                        }
                        break;
                }
                // Scatter, Histogram and BoxPlot keep LineStyle, PointMarkerStyle and ShowGrid,
                // but lose FunnelStyle, AreaStyle and BarStyle.
                switch (zone.ChartType.Value)
                {
                    case ChartType.Scatter:
                    case ChartType.Histogram:
                    case ChartType.BoxPlot:
                        {
                            var excludeProperNames = new[]
                            {
                                "FunnelStyle", "AreaStyle", "BarStyle"
                            };
                            Func<IPropertyEditDescriptor, bool> filterFunc = ped => !excludeProperNames.Contains(ped.Name, StringComparer.OrdinalIgnoreCase);
                            filtered = allDescriptors.Where(filterFunc).ToArray();
                        }
                        break;
                }
            }

            // The returned array is either the caller's own array or a new filtered array that
            // holds the same descriptor objects.
            return filtered;
        }

        /// <summary>
        /// Overwrites DisplayName and Description on each descriptor it is given, so it should only
        /// receive descriptors built for this axis request. Descriptors from the shared list would
        /// carry the axis labels into every later use.
        /// </summary>
        private static void UpdateXNamesAndDescription(IPropertyEditDescriptor[] list, AxisType axisType)
        {
            foreach (var ped in list)
            {
                ped.DisplayName = GetAxisPropDisplayName(ped.Name, axisType);
                ped.Description = GetAxisPropDescription(ped.Name, axisType);
            }
        }

        /// <summary>
        /// The key is the property name followed by the X or Y display-name suffix. For an AxisType
        /// other than X or Y the suffix stays null, and the key becomes the bare property name.
        /// </summary>
        private static string GetAxisPropDisplayName(string propName, AxisType axisType)
        {
            // When null is passed to string.Format, it is formatted as an empty string, so "Step"
            // with no axis becomes the key "Step".
            string suffix = null;

            if (axisType == AxisType.XDimension)
            {
                suffix = ResourceXAxisDisplayNameSuffix;
            }

            if (axisType == AxisType.YDimension)
            {
                suffix = ResourceYAxisDisplayNameSuffix;
            }

            var resourceKey = string.Format(System.Globalization.CultureInfo.InvariantCulture, "{0}{1}", propName, suffix);
            // Looks the key up in the culture of the current UI thread. ResourceManager.GetString
            // returns null for a key it cannot find, so a missing resource leaves the display name
            // null.
            return PropertyDialogPropEditDescriptorResources.ResourceManager.GetString(resourceKey);
        }

        /// <summary>
        /// Mirrors GetAxisPropDisplayName but uses the description suffixes. For example, "Origin"
        /// on the Y axis looks up "OriginYDescription", and a missing key likewise gives null.
        /// </summary>
        private static string GetAxisPropDescription(string propName, AxisType axisType)
        {
            string suffix = null;

            if (axisType == AxisType.XDimension)
            {
                suffix = ResourceXAxisDescriptionSuffix;
            }

            if (axisType == AxisType.YDimension)
            {
                suffix = ResourceYAxisDescriptionSuffix;
            }

            var resourceKey = string.Format(System.Globalization.CultureInfo.InvariantCulture, "{0}{1}", propName, suffix);
            return PropertyDialogPropEditDescriptorResources.ResourceManager.GetString(resourceKey);
        }

        #endregion
    }
}
