// Stand-in for the Syncfusion mouse controllers (Syncfusion.Windows.Controls.Grid.IMouseController,
// MouseControllerDispatcher): the named handlers of mouse gestures a grid holds, found and removed by
// name. The stand-in grid registers none of its own. Written from the calls of parts 045 and 067.
using System.Collections.Generic;

namespace Syncfusion.Windows.Controls.Grid
{
    public interface IMouseController
    {
        string Name { get; }
    }

    public class MouseControllerDispatcher
    {
        private readonly List<IMouseController> _controllers = new List<IMouseController>();

        public IMouseController Find(string name)
        {
            return _controllers.Find(c => c.Name == name);
        }

        public void Remove(IMouseController controller)
        {
            _controllers.Remove(controller);
        }
    }
}
