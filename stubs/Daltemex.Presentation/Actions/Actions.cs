// Stand-in for the layout engine's actions (Daltemex.Presentation.Actions): the actions the designers attach to zone
// and playlist events (update, copy or look up a data value, manipulate a string or number, update a zone property,
// wait, run a script), holding the settings the add-action wizard sets. The player runs them; the stand-in keeps them.
using System;
using System.Windows;
using Daltemex.Presentation.Data;

namespace Daltemex.Presentation.Actions
{
    public class UpdateDataValueAction : Action { }

    public class CopyDataValueAction : Action { }

    public class LookupDataValueAction : Action { }

    public class StringManipulationAction : Action { }

    public class NumericalManipulationAction : Action { }

    public class ZonePropertyUpdateValueAction : Action { }

    public class DelayAction : Action { }

    public class InvokeScriptAction : Action { }

    public class ImageSourceInvokeScriptAction : InvokeScriptAction { }
}
