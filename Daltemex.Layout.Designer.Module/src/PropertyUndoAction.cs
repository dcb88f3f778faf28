using Daltemex.Presentation.Data;
using Daltemex.Presentation.Markup;
using Daltemex.Presentation.Zones;
using Daltemex.Reflection;
using System;
using System.Diagnostics;
using System.Windows;

namespace Daltemex.Presentation.Design
{
    /// <summary>Encapsulates the implementation for undo and redo of a dependency property value change.</summary>
    public sealed class PropertyUndoAction : ZoneUndoAction
    {
        readonly TraceSource _TraceSource = new TraceSource("Daltemex Moxie Property Undo Action");

        private DependencyProperty _DependencyProperty = null;
        private string _CurrentValue;
        private string _OldValue;
        private string _OldValueSimple;
        private string _NewValueSimple;
        private string _PathToTarget = null;

        /// <summary>Gets a <see cref="System.Boolean"/> value that indicates if the old and new values are identical.</summary>
        public bool AreOldAndNewValuesIdentical { get; private set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="PropertyUndoAction"/> class.
        /// </summary>
        /// <param name="zonePath">Path to parent zone.</param>
        /// <param name="property">Instance of <see cref="DependencyProperty"/>.</param>
        /// <param name="oldValue">Previous value of property.</param>
        /// <param name="newValue">New value of property.</param>
        /// <param name="serviceProvider">Instance of <see cref="IServiceProvider"/>.</param>
        public PropertyUndoAction(string zonePath, DependencyProperty property, object oldValue, object newValue, IServiceProvider serviceProvider) : base(zonePath, serviceProvider)
        {
            _DependencyProperty = property;
            // Both values are stored in serialized form, so undo and redo deserialize a fresh
            // instance each time instead of reapplying the objects that were live when the change
            // was recorded.
            _OldValue = ZoneSerializer.Serialize(oldValue);
            _CurrentValue = ZoneSerializer.Serialize(newValue);
            // The comparison is made on the serialized text, so two distinct objects that
            // serialize the same way count as identical.
            AreOldAndNewValuesIdentical = _OldValue == _CurrentValue;

            // These plain strings feed only ToString; null becomes "(null)" so the description
            // never fails on a missing value.
            if (oldValue != null)
            {
                _OldValueSimple = oldValue.ToString();
            }
            else
            {
                _OldValueSimple = "(null)";
            }

            if (newValue != null)
            {
                _NewValueSimple = newValue.ToString();
            }
            else
            {
                _NewValueSimple = "(null)";
            }
        }

        /// <summary>Called when the action should undo a property change.</summary>
        protected override void UndoCore()
        {
            SwapValue(GetUndoValue());
        }

        /// <summary>Gets the value to be used in place of the recorded, current value when the action needs to undo this property change.</summary>
        /// <remarks>Simply deserializes the "old" value.</remarks>
        /// <returns>An instance of <see cref="System.Object"/>.</returns>
        private object GetUndoValue()
        {
            object undoValue = ZoneSerializer.Deserialize(_OldValue, _ServiceProvider);            
            return undoValue;
        }

        /// <summary>Called when the action should redo a property change.</summary>
        protected override void RedoCore()
        {
            SwapValue(GetRedoValue());
        }

        /// <summary>Gets the value to be used in place of the recorded, current value when the action needs to redo.</summary>
        /// <remarks>Simply returns the deserialized current value - the new, changed value.</remarks>
        /// <returns>An instance of <see cref="System.Object"/>.</returns>
        private object GetRedoValue()
        {
            return ZoneSerializer.Deserialize(_CurrentValue, _ServiceProvider);
        }

        /// <summary>Sets the target <i>DependencyObject</i> for this undo action to the specified value.</summary>
        /// <param name="value">New value for the target.</param>
        private void SwapValue(object value)
        {
            BaseZone zone = GetZone();
            if (zone != null)
            {
                DependencyObject target = zone;
                // When no valid path to a sub-object is set, the zone itself is the target; a path
                // that resolves to nothing or to a non-DependencyObject makes the swap do nothing.
                if (!string.IsNullOrWhiteSpace(_PathToTarget) && ObjectGraphPath.IsValidObjectGraphPath(_PathToTarget))
                {
                    object objectAtPath;
                    ObjectGraphPath.TryGetObjectAtPath(zone, _PathToTarget, out objectAtPath);
                    target = objectAtPath as DependencyObject;
                }

                if (target != null)
                {
                    SetPropertyValue(zone, target, _DependencyProperty, value);

                    // Renaming the zone itself changes the path used to find it, so the stored
                    // zone path must follow or later undo and redo would not find the zone.
                    if (target == zone && _DependencyProperty.Name == "Name")
                    {
                        UpdateZonePath(zone);
                    }
                }
            }
        }

        /// <summary>
        /// Order matters here: an existing binding extension is cleared before a plain value is
        /// set, because some properties throw when set while a binding extension is attached.
        /// </summary>
        internal static void SetPropertyValue(BaseZone zone, DependencyObject dependencyObject, DependencyProperty dependencyProperty, object value)
        {

            //  First we need to clear the PropertyExtension on this dependency property, otherwise we may not be able to set the property value (things like the DataContext property, which throws an exception)
            if (!(value is PropertyBinding) && (PropertyExtensionManager.GetPropertyType(dependencyObject, dependencyProperty) == PropertyType.PropertyBinding))
            {
                PropertyExtensionManager.ClearExtension(dependencyObject, dependencyProperty);
            }

            // This is a hideous non-scalable hack.  For now, we need to special case this and not do the normal ZoneSerializer stuff.
            if (IsQAMChannel(dependencyObject, dependencyProperty, value))
            {
                return;
            }

            if (value is PropertyBinding)
            {
                var propertyType = PropertyExtensionManager.GetPropertyType(dependencyObject, dependencyProperty);
                // The lock is checked only when applying a binding; plain values are set even on a
                // locked zone.
                if (zone != null && zone.IsLocked)
                {
                    throw new InvalidOperationException("Unable to modify zone because it is currently locked.");
                }

                PropertyExtensionManager.SetBinding(dependencyObject, dependencyProperty, (PropertyBinding)value);
            }
            else if ((value is string) && (dependencyProperty == TextZone.SourceProperty))
            {
                StaticData staticData = new StaticData(value);
                dependencyObject.SetValue(dependencyProperty, staticData);
            }
            else
            {
                // We are playing with values so we don't want them to have a property extension on them.

                dependencyObject.SetValue(dependencyProperty, value);
            }
        }

        private static bool IsQAMChannel(DependencyObject dependencyObject, DependencyProperty dependencyProperty, object value)
        {
            // The property is matched by name alone, so any property with this name on any object
            // takes this path.
            if (dependencyProperty.Name.Equals(BaseDeviceZone.QAMChannelPropertyName))   // There may not be a more elegant way to detect if this is a BaseDeviceZone.
            {
                QAMChannel qamChannel;
                // A value that is already a channel is used as is; a value that does not parse is
                // not set, and any exception from SetValue is swallowed.
                if (value is QAMChannel)
                {
                    qamChannel = (QAMChannel)value;
                }
                else if (!QAMChannel.TryParse(value as string, out qamChannel))
                {
                    return true;
                }

                // Set it if it successfully parses - won't set it if it doesn't (could throw or set it to empty string).
                // Either way, we don't want to continue this code path.
                try
                {
                    dependencyObject.SetValue(dependencyProperty, qamChannel);      
                }
                catch (Exception)
                {
                    
                }

                return true;                
            }

            return false;
        }

        /// <summary>Returns a string representation of the current instance.</summary>
        public override string ToString()
        {
            return string.Format("Set Property: Target Path={0}, Property Name={1}, Original Value={2}, New Value={3}", this.ZonePath, _DependencyProperty.Name, _OldValueSimple, _NewValueSimple);
        }
    }
}
