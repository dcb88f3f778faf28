/*
 * Extends the property manager with a list of property wrappers and an event for changes to an
 * item's property type.
 */
namespace Daltemex.Presentation.Design
{
    using Daltemex.Presentation.Controls;
    using System;
    using System.Collections.Generic;

    public interface IZonePropertyManager : IPropertyManager
    {
        event EventHandler<PropertyTypeChangedEventArgs> ItemPropertyTypeChanged;

        IList<PropertyWrapper> PropertyWrappers { get; }
    }
}
