// Stand-in for the layout engine's property extensions (Daltemex.Presentation: PropertyBinding,
// PropertyExtensionManager): a zone property is either a plain value or extended, bound to data (a PropertyBinding:
// a data reference with an optional converter and format) or animated. The manager keeps each element's extensions
// and tells the designers which kind a property is.
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Data;
using System.Windows.Media.Animation;
using Daltemex.Data;
using Daltemex.Presentation.Data;

namespace Daltemex.Presentation
{
    /// <summary>A property bound to data: the reference read, and how its value is converted.</summary>
    public class PropertyBinding : Freezable, IDataReference
    {
        public static readonly DependencyProperty DataReferenceProperty = PropertyManager.Register<IDataReference>("DataReference", typeof(PropertyBinding));
        public static readonly DependencyProperty ConverterProperty = PropertyManager.Register<IValueConverter>("Converter", typeof(PropertyBinding));
        public static readonly DependencyProperty FormatDescriptorProperty = PropertyManager.Register<FormatDescriptor>("FormatDescriptor", typeof(PropertyBinding));

        public PropertyBinding()
        {
        }

        public PropertyBinding(IDataReference dataReference)
        {
            DataReference = dataReference;
        }

        public IDataReference DataReference { get { return (IDataReference)GetValue(DataReferenceProperty); } set { SetValue(DataReferenceProperty, value); } }

        public IValueConverter Converter { get { return (IValueConverter)GetValue(ConverterProperty); } set { SetValue(ConverterProperty, value); } }

        public FormatDescriptor FormatDescriptor { get { return (FormatDescriptor)GetValue(FormatDescriptorProperty); } set { SetValue(FormatDescriptorProperty, value); } }

        public IDataSource DataSource { get { return DataReference == null ? null : DataReference.DataSource; } set { DataReference.DataSource = value; } }

        public IDataPointer Pointer { get { return DataReference == null ? null : DataReference.Pointer; } set { DataReference.Pointer = value; } }

        IDataSource IDataReference.DataSource
        {
            get { return DataSource; }
            set { DataReference.DataSource = value; }
        }

        IDataPointer IDataReference.Pointer
        {
            get { return Pointer; }
            set { DataReference.Pointer = value; }
        }

        void IDataReference.BeginUpdate()
        {
            if (DataReference != null)
                DataReference.BeginUpdate();
        }

        void IDataReference.EndUpdate()
        {
            if (DataReference != null)
                DataReference.EndUpdate();
        }

        public Selector Selection { get { return DataReference == null ? null : DataReference.Selection; } }

        public IDataItem GetDataItem()
        {
            return DataReference == null ? null : DataReference.GetDataItem();
        }

        public new PropertyBinding Clone()
        {
            return (PropertyBinding)base.Clone();
        }

        protected override Freezable CreateInstanceCore()
        {
            return new PropertyBinding();
        }
    }

    /// <summary>The bindings and animations set on elements' properties.</summary>
    public static class PropertyExtensionManager
    {
        sealed class Extensions : Dictionary<DependencyProperty, object>
        {
        }

        static readonly DependencyProperty ExtensionsProperty = DependencyProperty.RegisterAttached("Extensions", typeof(Extensions), typeof(PropertyExtensionManager));

        static Extensions Get(DependencyObject target, bool create)
        {
            var extensions = (Extensions)target.GetValue(ExtensionsProperty);
            if (extensions == null && create)
            {
                extensions = new Extensions();
                target.SetValue(ExtensionsProperty, extensions);
            }
            return extensions;
        }

        public static PropertyType GetPropertyType(DependencyObject target, DependencyProperty property)
        {
            if (target == null)
                throw new ArgumentNullException("target");
            object extension;
            var extensions = Get(target, false);
            if (extensions != null && extensions.TryGetValue(property, out extension))
                return extension is PropertyBinding ? PropertyType.DataBound : PropertyType.Animated;
            if (target.GetValue(property) is PropertyBinding)
                return PropertyType.DataBound;
            return PropertyType.Static;
        }

        public static PropertyBinding GetBinding(DependencyObject target, DependencyProperty property)
        {
            object extension;
            var extensions = Get(target, false);
            if (extensions != null && extensions.TryGetValue(property, out extension))
                return extension as PropertyBinding;
            return target.GetValue(property) as PropertyBinding;
        }

        public static void SetBinding(DependencyObject target, DependencyProperty property, PropertyBinding binding)
        {
            if (binding == null)
            {
                ClearExtension(target, property);
                return;
            }
            Get(target, true)[property] = binding;
        }

        public static AnimationTimeline GetAnimation(DependencyObject target, DependencyProperty property)
        {
            object extension;
            var extensions = Get(target, false);
            return extensions != null && extensions.TryGetValue(property, out extension) ? extension as AnimationTimeline : null;
        }

        public static void SetAnimation(DependencyObject target, DependencyProperty property, AnimationTimeline animation)
        {
            if (animation == null)
            {
                ClearExtension(target, property);
                return;
            }
            Get(target, true)[property] = animation;
        }

        /// <summary>Makes the property a plain value again.</summary>
        public static void ClearExtension(DependencyObject target, DependencyProperty property)
        {
            var extensions = Get(target, false);
            if (extensions != null)
                extensions.Remove(property);
            if (target.GetValue(property) is PropertyBinding)
                target.ClearValue(property);
        }
    }
}
