/*
 * Builds the category tree and the per-category edit mappings that a property editor shows for one
 * chart zone. BuildDataForPresentation adds child categories under a root in a fixed order:
 * content, size and position, reflection, chart appearance, data points, and then constant line
 * and X/Y axes only when the zone's chart type is in the axis list. Every child goes through
 * CreateLeftSideCategory, which filters descriptors by locator, wraps the targets in a Shim,
 * records a mapping with a validator manager and refreshes the binding flags. A separate validator
 * checks that axis maximum text is numeric.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using Daltemex.Moxie.PropertyEditor;
using Daltemex.Presentation;
using Daltemex.Presentation.ChartElements;
using Daltemex.Presentation.Zones;

namespace Daltemex.Presentation.Design.Dialogs
{
    class ChartZonePropertyHelper
    {
        /// <summary>
        /// Chart types that get axis and constant line categories; a zone whose ChartType is null
        /// is treated as not needing them.
        /// </summary>
        private static ChartType[] ChartTypesThatNeedAxis = new ChartType[] { ChartType.Column, ChartType.Line, ChartType.Spline, ChartType.StackedColumn, ChartType.StackedColumn100, ChartType.StackedArea100, ChartType.Bar, ChartType.StackedBar, ChartType.StackedBar100, ChartType.Area, ChartType.StackedArea, ChartType.RareRangeColumn, ChartType.RangeColumn, ChartType.SwingHighLowBar, ChartType.WindBarb, ChartType.Mekko, ChartType.ClusteredColumn, ChartType.ClusteredBar, ChartType.Radar, ChartType.RadarColumn, ChartType.ErrorBar };
        /// <summary>
        /// The static constructor runs once, before the type is first used, so the chart zone
        /// descriptor provider is registered before BuildDataForPresentation asks the factory for
        /// descriptors.
        /// </summary>
        static ChartZonePropertyHelper()
        {
            PropertyEditDescriptorFactory.Register(new ChartZonePropertyEditDescriptorProvider());
        }
        /// <summary>
        /// Both out values are filled on return: the root holds the categories in the order of the
        /// calls below, and the mappings array holds one entry per category that received a
        /// mapping.
        /// </summary>
        internal void BuildDataForPresentation(ChartZone zone, out ICategory rootCategory, out CategoryTargetPropertyMapping[] categoryTargetPropertyMapping)
        {
            object[] targets = new object[] { zone };

            // Computed once against the zone alone; the content, size, reflection and constant
            // line categories each take their share of this array by locator name.
            IPropertyEditDescriptor[] allDescriptors = PropertyEditDescriptorFactory.GetPropertyEditDescriptorIntersection(targets).ToArray();
            var mappings = new List<CategoryTargetPropertyMapping>();

            // The root only groups the children; the editor's category order follows the call
            // order that comes next.
            rootCategory = new Daltemex.Moxie.PropertyEditor.Category("~Root~");

            CreateLeftSideCategory(rootCategory, "Content", allDescriptors, targets, mappings);
            CreateLeftSideCategory(rootCategory, "SizeAndPosition", allDescriptors, targets, mappings);
            CreateLeftSideCategory(rootCategory, "Reflection", allDescriptors, targets, mappings);
            CreateChartAppearanceLeftCategory(rootCategory, zone, allDescriptors, mappings);
            CreateChartDataPointsLeftCategory(rootCategory, zone, allDescriptors, mappings);
            CreateChartConstantLineLeftCategory(rootCategory, zone, allDescriptors, mappings);
            CreateChartAxisLeftCategory(rootCategory, zone, allDescriptors, mappings);

            categoryTargetPropertyMapping = mappings.ToArray();
        }

        private void CreateChartAxisLeftCategory(ICategory parentCategory, ChartZone zone, IPropertyEditDescriptor[] allDescriptors, List<CategoryTargetPropertyMapping> mappings)
        {
            if (NeedAxis(zone))
            {
                // Takes the first axis element whose AxisType is X; if the zone has none, no X
                // category is added. Descriptors come from the provider per axis type, not from
                // the shared array.
                ChartElement chartAxisX = zone.ChartElements.FirstOrDefault(c => c is ChartAxisElement && c.ElementType == ChartElementType.Axis && (c as ChartAxisElement).AxisType == AxisType.X);
                if (chartAxisX != null)
                {
                    object[] targets = new object[] { chartAxisX };
                    IPropertyEditDescriptor[] axisTargets = ChartZonePropertyEditDescriptorProvider.GetAxisPropertyDescriptors(zone, AxisType.X);
                    CreateLeftSideCategory(parentCategory, "ChartAxisXPrimary", axisTargets, targets, mappings);
                }

                ChartElement chartAxisY = zone.ChartElements.FirstOrDefault(c => c is ChartAxisElement && c.ElementType == ChartElementType.Axis && (c as ChartAxisElement).AxisType == AxisType.Y);
                if (chartAxisY != null)
                {
                    object[] targets = new object[] { chartAxisY };
                    IPropertyEditDescriptor[] axisTargets = ChartZonePropertyEditDescriptorProvider.GetAxisPropertyDescriptors(zone, AxisType.Y);
                    CreateLeftSideCategory(parentCategory, "ChartAxisYPrimary", axisTargets, targets, mappings);
                }
            }
        }

        private void CreateChartConstantLineLeftCategory(ICategory parentCategory, ChartZone zone, IPropertyEditDescriptor[] allDescriptors, List<CategoryTargetPropertyMapping> mappings)
        {
            if (IsConstantLineSupported(zone))
            {
                // Only the first constant line is edited, so the zone must hold at least one when
                // its chart type passes the axis check.
                object[] targets = new object[] { zone.ConstantLines[0] };
                CreateLeftSideCategory(parentCategory, "ChartConstantLine", allDescriptors, targets, mappings);
            }
        }

        private void CreateChartAppearanceLeftCategory(ICategory parentCategory, ChartZone zone, IPropertyEditDescriptor[] allDescriptors, List<CategoryTargetPropertyMapping> mappings)
        {
            object[] targets = new object[] { zone.Appearance };
            // The appearance descriptors are narrowed for this particular zone before filtering by
            // locator.
            IPropertyEditDescriptor[] chartDescriptors = ChartZonePropertyEditDescriptorProvider.FilterChartAppearancePropertyDescriptors(allDescriptors, zone);
            CreateLeftSideCategory(parentCategory, "ChartAppearance", chartDescriptors, targets, mappings);
        }

        private void CreateChartDataPointsLeftCategory(ICategory parentCategory, ChartZone zone, IPropertyEditDescriptor[] allDescriptors, List<CategoryTargetPropertyMapping> mappings)
        {
            object[] targets = new object[] { zone.Appearance };
            // Uses the same appearance target and filtering as the appearance category; only the
            // locator differs, so a different descriptor subset is kept.
            IPropertyEditDescriptor[] chartDescriptors = ChartZonePropertyEditDescriptorProvider.FilterChartAppearancePropertyDescriptors(allDescriptors, zone);
            CreateLeftSideCategory(parentCategory, "ChartDataPoints", chartDescriptors, targets, mappings);
        }

        /// <summary>
        /// The category is always attached to the parent; the mapping, Shim and binding refresh
        /// happen only when descriptors, targets and mappings are all non-null.
        /// </summary>
        private ICategory CreateLeftSideCategory(ICategory parentCategory, string categoryLocator, string categoryLocatorFilterName, IPropertyEditDescriptor[] allDescriptors, object[] targets, List<CategoryTargetPropertyMapping> mappings)
        {
            ICategory result = CategorySettings.GetCategory(categoryLocator);
            parentCategory.AddChildCategory(result);

            if (allDescriptors != null && targets != null && mappings != null)
            {
                // Exact ordinal match. For example, the filter name "ChartAxisYPrimary" keeps only
                // descriptors with that exact locator, and no match gives an empty array while the
                // category is still added.
                IPropertyEditDescriptor[] targetPropEditDesc = allDescriptors.Where(item => string.Compare(item.CategoryLocator, categoryLocatorFilterName, StringComparison.Ordinal) == 0).ToArray();
                var shim = new Shim(targets, targetPropEditDesc);

                mappings.Add(new CategoryTargetPropertyMapping
                {
                    Category = result,
                    Target = shim,
                    PropertyEditDescriptors = targetPropEditDesc,
                    PropertyValueValidatorManager = PropertyValidationFactory.BuildProperyValidatorManager(result, targetPropEditDesc)
                });

                // Every target must be a DependencyObject, or Cast throws InvalidCastException at
                // this point.
                UpdateIsBound(targetPropEditDesc, shim, targets.Cast<DependencyObject>().ToArray());
            }

            return result;
        }

        private ICategory CreateLeftSideCategory(ICategory parentCategory, string categoryLocator, IPropertyEditDescriptor[] allDescriptors, object[] targets, List<CategoryTargetPropertyMapping> mappings)
        {
            // Used where the category to show and the descriptor locator to filter on share one
            // name.
            return CreateLeftSideCategory(parentCategory, categoryLocator, categoryLocator, allDescriptors, targets, mappings);
        }

        private bool IsConstantLineSupported(ChartZone zone)
        {
            // Constant lines follow the same chart type rule as axes.
            return NeedAxis(zone);
        }

        private bool NeedAxis(ChartZone zone)
        {
            bool result = false;

            if (zone.ChartType.HasValue)
            {
                ChartType chartType = zone.ChartType.Value;
                if (ChartTypesThatNeedAxis.Contains(chartType))
                {
                    result = true;
                }
            }

            return result;
        }

        private void UpdateIsBound(IPropertyEditDescriptor[] propertyEditDescTargets, Shim shim, DependencyObject[] targets)
        {
            // Only descriptors that are currently bindable are checked; the others keep their
            // flags. The Shim's properties are requested before the loop so that dependency
            // properties can be looked up by name.
            IPropertyEditDescriptor[] allowedPropertyEditDesc = propertyEditDescTargets.Where(s => s.IsBindable).ToArray();

            ((ICustomTypeDescriptor)shim).GetProperties();

            foreach (IPropertyEditDescriptor propertyEditDesc in allowedPropertyEditDesc)
            {
                // A descriptor with no backing dependency property is made unbound and no longer
                // bindable, so later refreshes skip it.
                DependencyProperty depProperty = shim.GetDependencyProperty(propertyEditDesc.Name);
                if (depProperty == null)
                {
                    propertyEditDesc.IsBound = false;
                    propertyEditDesc.IsBindable = false;
                    continue;
                }

                PropertyBinding expression = null;

                // A binding is looked up only for a single target; with several targets,
                // expression stays null and every checked descriptor is marked unbound.
                if (targets.Count() == 1)
                {
                    expression = targets.Where(t => PropertyExtensionManager.GetPropertyType(t, depProperty) == PropertyType.Binding).Select(t => PropertyExtensionManager.GetBinding(t, depProperty)).FirstOrDefault();
                }

                if (expression == null)
                {
                    propertyEditDesc.IsBound = false;
                }
                else
                {
                    propertyEditDesc.IsBound = true;
                }
            }
        }
    }

    /// <summary>
    /// AxisMaximumRangeValidator
    /// </summary>
    public class AxisMaximumRangeValidator : IPropertyValueValidator
    {
        /// <summary>
        /// Empty constructor
        /// </summary>
        public AxisMaximumRangeValidator()
        {
        }

        /// <summary>
        /// GetValidationMessage
        /// </summary>
        public string GetValidationMessage(object value)
        {
            // Null, empty or non-string values give no message and are accepted.
            if (string.IsNullOrEmpty(value as string))
            {
                return null;
            }

            double doubleValue;
            // Parses with the current culture: "12.5" passes, while "abc" returns the resource
            // message.
            if (!double.TryParse(value as string, out doubleValue))
            {
                return Daltemex.Presentation.Design.Properties.Resources.ValueMustBeNumeric;
            }

            return null;
        }
    }
}
