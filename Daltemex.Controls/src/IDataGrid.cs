/*
 * Callback contract through which added or removed grid definitions are reported.
 */
using System.Windows.Controls;

namespace Daltemex.Controls
{
    internal interface IDataGrid
    {
        void AddDefinition(DefinitionBase newLine);
        void RemoveDefinition(DefinitionBase removedLine);
    }
}
