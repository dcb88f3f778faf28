/*
 * Combines a bound Action and PresentationEvent into one ActionEventPair value, so that a
 * multi-binding can hand both to a single consumer. Only the forward direction is supported.
 */
using Daltemex.Presentation.Design.Properties;
using System;
using System.Windows;
using System.Windows.Data;

namespace Daltemex.Presentation.Design
{
    public class ActionEventPairCreator : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Any count other than two inputs gives null. So does a null or wrongly typed value in
            // either slot, so the target gets no pair until both bindings have resolved.
            if (values == null || values.Length != 2)
                return null;
            Action action = values[0] as Action;
            PresentationEvent presentationEvent = values[1] as PresentationEvent;
            if (action != null && presentationEvent != null)
                return new ActionEventPair() { Action = action, Event = presentationEvent };
            return null;
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }

    internal struct ActionEventPair
    {
        public Action Action { get; set; }
        public PresentationEvent Event { get; set; }
    }
}
