using System;
using System.Collections.ObjectModel;
using System.Linq;
using Daltemex.Data;
using DevComponents.WpfDock;

namespace Daltemex.Script.Module.Core.TabbedDocumentUI
{
    /// <summary>
    /// The documents open in a tabbed module, found by their dock window or by their data item.
    /// A lookup returns the first match and throws ArgumentOutOfRangeException when nothing
    /// matches; Contains tells first.
    /// </summary>
    public class DocumentCollection<T> : Collection<T> where T : Document
    {
        public T this[DockWindow dockWindow]
        {
            get
            {
                var document = this.FirstOrDefault(item => item.DockWindow == dockWindow);
                if (document == null)
                {
                    throw new ArgumentOutOfRangeException("dockWindow");
                }
                return document;
            }
        }

        public T this[BackboneDataItem dataItem]
        {
            get
            {
                var document = this.FirstOrDefault(item => item.DataItem == dataItem);
                if (document == null)
                {
                    throw new ArgumentOutOfRangeException("dataItem");
                }
                return document;
            }
        }

        public bool Contains(DockWindow dockWindow)
        {
            return this.Any(item => item.DockWindow == dockWindow);
        }

        public bool Contains(BackboneDataItem dataItem)
        {
            return this.Any(item => item.DataItem == dataItem);
        }
    }
}
