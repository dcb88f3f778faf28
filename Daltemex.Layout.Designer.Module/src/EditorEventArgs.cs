/*
 * Event data that carries the ZoneEditor an event concerns, fixed at construction.
 */
using Daltemex.Presentation.Design.Controls;
using System;

namespace Daltemex.Presentation.Design
{
    public class EditorEventArgs : EventArgs
    {
        public ZoneEditor Editor { get; private set; }
        public EditorEventArgs(ZoneEditor editor)
        {
            Editor = editor;
        }
    }
}
