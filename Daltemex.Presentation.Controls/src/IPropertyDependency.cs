/*
 * Declares two contracts. IPropertyDependency raises IsEnabledChanged alongside an IsEnabled
 * value. IPropertyManager sets, binds, animates, clears and checks dependency properties on one
 * target or a collection of targets. It also exposes the current selection as an item list.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using Daltemex.Presentation;
using Daltemex.Presentation.Controls;
using Daltemex.Presentation.Data;
using Daltemex.Presentation.Data.Converters;
using System.Windows.Media.Animation;

namespace Daltemex.Presentation.Controls
{
    /// <summary>
    /// Interface for marking a class as having an isenabled state property.
    /// </summary>
    public interface IPropertyDependency
    {
        event EventHandler IsEnabledChanged;

        bool IsEnabled { get; }
    }

    /// <summary>
    /// Interface for a worker class that manages setting, updating and testing dependency
    /// properties.
    /// </summary>
    public interface IPropertyManager
    {
        IItemList<DependencyObject> SelectedItems { get; }
        void ClearPropertyExtension(DependencyObject target, DependencyProperty property);
        /// <summary>
        /// Takes many targets, unlike the next overload, which takes a single target.
        /// </summary>
        void SetProperty(IEnumerable<DependencyObject> zones, DependencyProperty property, object value);
        void SetProperty(DependencyObject target, DependencyProperty property, object value);
        /// <summary>
        /// Returns a bool instead of being void like SetProperty, so callers can test whether the
        /// value was set.
        /// </summary>
        bool TrySetProperty(DependencyObject target, DependencyProperty property, object value);
        void SetBinding(DependencyObject target, DependencyProperty property, PropertyBinding binding);
        void SetAnimation(DependencyObject target, DependencyProperty property, AnimationTimeline animation);
        PropertyType GetPropertyType(DependencyObject target, DependencyProperty property);
        bool CanSetProperty(DependencyObject target, DependencyProperty property);
        /// <summary>
        /// Applies one property type to all given targets and reports the outcome as a bool.
        /// </summary>
        bool TryChangePropertyType(IEnumerable<DependencyObject> targets, DependencyProperty property, PropertyType propertyType);
    }
}
