// Stand-in for the layout engine's actions (Daltemex.Presentation.Actions): the actions the designers attach to zone
// and playlist events (update, copy or look up a data value, manipulate a string or number, update a zone property,
// wait, run a script), holding the settings the add-action wizard sets. The player runs them; the stand-in keeps them.
using System;
using System.Windows;
using Daltemex.Presentation.Controls.Animation;
using Daltemex.Presentation.Data;

namespace Daltemex.Presentation.Actions
{
    /// <summary>An action on a data item or cell (its DataReference).</summary>
    public abstract class DataAction : Action
    {
        public static readonly DependencyProperty DataReferenceProperty = PropertyManager.Register<IDataReference>("DataReference", typeof(DataAction));

        public IDataReference DataReference { get { return (IDataReference)GetValue(DataReferenceProperty); } set { SetValue(DataReferenceProperty, value); } }
    }

    /// <summary>Writes Value into the data.</summary>
    public class UpdateDataValueAction : DataAction
    {
        public static readonly DependencyProperty ValueProperty = PropertyManager.Register<object>("Value", typeof(UpdateDataValueAction));

        public object Value { get { return GetValue(ValueProperty); } set { SetValue(ValueProperty, value); } }
    }

    /// <summary>Copies the data's value to Destination.</summary>
    public class CopyDataValueAction : DataAction
    {
        public static readonly DependencyProperty DestinationProperty = PropertyManager.Register<IDataReference>("Destination", typeof(CopyDataValueAction));

        public IDataReference Destination { get { return (IDataReference)GetValue(DestinationProperty); } set { SetValue(DestinationProperty, value); } }
    }

    /// <summary>Looks LookupValue up in the data (a range) and writes what it finds to Destination.</summary>
    public class LookupDataValueAction : CopyDataValueAction
    {
        public static readonly DependencyProperty LookupValueProperty = PropertyManager.Register<object>("LookupValue", typeof(LookupDataValueAction));

        public object LookupValue { get { return GetValue(LookupValueProperty); } set { SetValue(LookupValueProperty, value); } }
    }

    /// <summary>Changes the data's text (Manipulation with its Parameters).</summary>
    public class StringManipulationAction : DataAction
    {
        public static readonly DependencyProperty ManipulationProperty = PropertyManager.Register<StringManipulation>("Manipulation", typeof(StringManipulationAction));
        public static readonly DependencyProperty ParametersProperty = PropertyManager.Register<string[]>("Parameters", typeof(StringManipulationAction));

        public StringManipulation Manipulation { get { return (StringManipulation)GetValue(ManipulationProperty); } set { SetValue(ManipulationProperty, value); } }

        public string[] Parameters { get { return (string[])GetValue(ParametersProperty); } set { SetValue(ParametersProperty, value); } }
    }

    /// <summary>Changes the data's number (Manipulation with its Parameter).</summary>
    public class NumericalManipulationAction : DataAction
    {
        public static readonly DependencyProperty ManipulationProperty = PropertyManager.Register<NumericalManipulations>("Manipulation", typeof(NumericalManipulationAction));
        public static readonly DependencyProperty ParameterProperty = PropertyManager.Register<double>("Parameter", typeof(NumericalManipulationAction));

        public NumericalManipulations Manipulation { get { return (NumericalManipulations)GetValue(ManipulationProperty); } set { SetValue(ManipulationProperty, value); } }

        public double Parameter { get { return (double)GetValue(ParameterProperty); } set { SetValue(ParameterProperty, value); } }
    }

    /// <summary>Sets a zone property (ZonePath) to Value, at once or animated over Duration.</summary>
    public class ZonePropertyUpdateValueAction : Action
    {
        public static readonly DependencyProperty ZonePathProperty = PropertyManager.Register<string>("ZonePath", typeof(ZonePropertyUpdateValueAction));
        public static readonly DependencyProperty ValueProperty = PropertyManager.Register<object>("Value", typeof(ZonePropertyUpdateValueAction));
        public static readonly DependencyProperty PropertyUpdateTypeProperty = PropertyManager.Register<PropertyUpdateType>("PropertyUpdateType", typeof(ZonePropertyUpdateValueAction));
        public static readonly DependencyProperty DurationProperty = PropertyManager.Register<TimeSpan>("Duration", typeof(ZonePropertyUpdateValueAction), TimeSpan.FromSeconds(1));

        public string ZonePath { get { return (string)GetValue(ZonePathProperty); } set { SetValue(ZonePathProperty, value); } }

        public object Value { get { return GetValue(ValueProperty); } set { SetValue(ValueProperty, value); } }

        public PropertyUpdateType PropertyUpdateType { get { return (PropertyUpdateType)GetValue(PropertyUpdateTypeProperty); } set { SetValue(PropertyUpdateTypeProperty, value); } }

        public TimeSpan Duration { get { return (TimeSpan)GetValue(DurationProperty); } set { SetValue(DurationProperty, value); } }
    }

    /// <summary>Waits SleepTime before the next action.</summary>
    public class DelayAction : Action
    {
        public static readonly DependencyProperty SleepTimeProperty = PropertyManager.Register<TimeSpan>("SleepTime", typeof(DelayAction));

        public TimeSpan SleepTime { get { return (TimeSpan)GetValue(SleepTimeProperty); } set { SetValue(SleepTimeProperty, value); } }
    }

    /// <summary>Runs the script item its DataReference names, with Parameters.</summary>
    public class InvokeScriptAction : DataAction
    {
        public static readonly DependencyProperty ParametersProperty = PropertyManager.Register<string>("Parameters", typeof(InvokeScriptAction));

        public string Parameters { get { return (string)GetValue(ParametersProperty); } set { SetValue(ParametersProperty, value); } }
    }

    public class ImageSourceInvokeScriptAction : InvokeScriptAction { }
}

namespace Daltemex.Presentation.Controls.Animation
{
    /// <summary>How an action's new value reaches a zone property: set when the value changes, or animated to it over the action's duration.</summary>
    public enum PropertyUpdateType
    {
        OnValueChange,
        Animate
    }
}
