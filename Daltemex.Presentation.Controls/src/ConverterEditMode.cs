/*
 * Lists the modes for editing a converter, starting with None.
 */
using System.Windows;
using Daltemex.Presentation.Data;

namespace Daltemex.Presentation.Controls
{
    public enum ConverterEditMode
    {
        None,
        NewCopyFrom,
        LinkFrom,
        Existing
    }
}
