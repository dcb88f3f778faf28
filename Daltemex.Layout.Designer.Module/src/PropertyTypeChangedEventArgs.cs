/*
 * Event data holding one DependencyObject, set through the constructor; the private setter keeps
 * Item read-only to callers.
 */
using System;
using System.Windows;

namespace Daltemex.Presentation.Design
{
    public sealed class PropertyTypeChangedEventArgs : EventArgs
    {
        public DependencyObject Item
        {
            get;
            private set;
        }

        public PropertyTypeChangedEventArgs(DependencyObject item)
        {
            Item = item;
        }
    }
}
