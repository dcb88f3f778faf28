/*
 * Lets callers add or remove row or column definitions on a grid.
 */
using System.Windows.Controls;

namespace Daltemex.Controls
{
    public interface IDataGrid
    {
        void AddDefinition(DefinitionBase item);

        void RemoveDefinition(DefinitionBase item);
    }
}
