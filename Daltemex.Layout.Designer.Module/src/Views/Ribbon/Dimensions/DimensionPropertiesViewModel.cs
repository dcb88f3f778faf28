/*
 * Connects a dimensions ribbon view to the zone position and size properties, and offers commands
 * that change how a property gets its value. The constructor finds the top, left, width and height
 * wrappers in the property manager's list and sets their lower bounds. Only after that does it set
 * itself as the view's model. Each command takes the target wrapper as its parameter and asks it
 * to switch to a static, animated or data-bound property type.
 */
using System.ComponentModel.Composition;
using System.ComponentModel.Composition.Hosting;
using System.Linq;
using System.Windows.Input;
using Daltemex.Controls.Commands;
using Daltemex.Presentation.Controls;
using Daltemex.Presentation.Zones;

namespace Daltemex.Presentation.Design.Views.Ribbon.Dimensions
{
    public class DimensionPropertiesViewModel : IDimensionPropertiesViewModel
    {
        public IDimensionPropertiesView View
        {
            get; private set;
        }

        public PropertyWrapper TopProperty
        {
            get; private set;
        }

        public PropertyWrapper LeftProperty
        {
            get; private set;
        }

        public PropertyWrapper WidthProperty
        {
            get; private set;
        }

        public PropertyWrapper HeightProperty
        {
            get; private set;
        }

        public ICommand ChangePropertyTypeStatic => _StaticCommand;

        public ICommand ChangePropertyTypeAnimated => _AnimatedCommand;

        public ICommand ChangePropertyTypeDataBound => _DataBoundCommand;


        public DimensionPropertiesViewModel(IDimensionPropertiesView view, IZonePropertyManager propertyManager)
        {
            // The commands are created before anything else, so the command properties are never
            // null once the view can reach them.
            _StaticCommand = new DelegateCommand<PropertyWrapper>(ExecuteStatic);
            _AnimatedCommand = new DelegateCommand<PropertyWrapper>(ExecuteAnimated);
            _DataBoundCommand = new DelegateCommand<PropertyWrapper>(ExecuteDataBound);

            // FirstOrDefault returns null when the manager has no wrapper for this property, so
            // each lookup is null-checked before its minimum is set. Top and Left get a floor of
            // -10000, so a zone can sit above or to the left of the origin. Width and Height are
            // floored at 0.
            TopProperty = propertyManager.PropertyWrappers.FirstOrDefault(pw => pw.Property == BaseZone.TopProperty);
            if (TopProperty != null)
                TopProperty.MinimumValue = -10000;
            LeftProperty = propertyManager.PropertyWrappers.FirstOrDefault(pw => pw.Property == BaseZone.LeftProperty);
            if (LeftProperty != null)
                LeftProperty.MinimumValue = -10000;
            WidthProperty = propertyManager.PropertyWrappers.FirstOrDefault(pw => pw.Property == BaseZone.WidthProperty);
            if (WidthProperty != null)
                WidthProperty.MinimumValue = 0;
            HeightProperty = propertyManager.PropertyWrappers.FirstOrDefault(pw => pw.Property == BaseZone.HeightProperty);
            if (HeightProperty != null)
                HeightProperty.MinimumValue = 0;

            // The model is given to the view last, so the view receives it with all four wrappers
            // already looked up and bounded.
            View = view;
            view.Model = this;
        }

        // command methods

        private void ExecuteStatic(PropertyWrapper wrapper)
        {
            // A command may be invoked without a wrapper parameter. In that case nothing happens,
            // and the result of TryChangeProperty is not used.
            if (wrapper != null)
            {
                wrapper.TryChangeProperty(PropertyType.Static);
            }
        }

        private void ExecuteAnimated(PropertyWrapper wrapper)
        {
            if (wrapper != null)
            {
                wrapper.TryChangeProperty(PropertyType.Animated);
            }
        }

        private void ExecuteDataBound(PropertyWrapper wrapper)
        {
            if (wrapper != null)
            {
                wrapper.TryChangeProperty(PropertyType.DataBinding);
            }
        }

        /// <summary>
        /// Assigned once in the constructor and exposed only as ICommand.
        /// </summary>
        private DelegateCommand<PropertyWrapper> _StaticCommand, _AnimatedCommand, _DataBoundCommand;
    }
}
