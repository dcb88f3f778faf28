/*
 * Lets listeners receive a TableZoneEditor's CellSelectionChanged event without the editor holding
 * strong references to them. The static AddListener and RemoveListener methods route through the
 * one manager that is registered for this type. WPF calls StartListening and StopListening on that
 * manager to attach or detach a real handler on the editor. Each raised event is then forwarded by
 * DeliverEvent to whichever listeners are still alive.
 */
using System;
using Daltemex.Presentation.Design.Controls;
using Daltemex.Presentation.Zones;
using Annotations;
using IWeakEventListener = System.Windows.IWeakEventListener;
using WeakEventManager = System.Windows.WeakEventManager;

namespace Daltemex.Presentation.Design
{
    internal sealed class CellSelectionWeakEventManager : WeakEventManager
    {
        /// <summary>
        /// Looks up the manager stored for this type and, on first access, creates and registers
        /// one, so later calls reuse the same instance.
        /// </summary>
        [NotNull]
        private static CellSelectionWeakEventManager CurrentManager
        {
            get
            {
                var managerType = typeof(CellSelectionWeakEventManager);
                var manager = (CellSelectionWeakEventManager)GetCurrentManager(managerType);

                if (manager == null)
                {
                    manager = new CellSelectionWeakEventManager();
                    SetCurrentManager(managerType, manager);
                }

                return manager;
            }
        }

        protected override void StartListening(object source)
        {
            // Sources reach this method only through AddListener, which accepts TableZoneEditor
            // instances.
            TableZoneEditor editor = source as TableZoneEditor;
            editor.CellSelectionChanged += new EventHandler(editor_CellSelectionChanged);
        }


        /// <summary>
        /// CellSelectionChanged event handler.
        /// </summary>
        private void editor_CellSelectionChanged(object sender, EventArgs e)
        {
            // Passes the editor as sender so that listeners can tell which editor's selection
            // changed.
            DeliverEvent(sender, e);
        }


        protected override void StopListening(object source)
        {
            TableZoneEditor editor = source as TableZoneEditor;
            // A new delegate removes the earlier one because delegate equality compares the target
            // and the method, which match the handler added in StartListening.
            editor.CellSelectionChanged -= new EventHandler(editor_CellSelectionChanged);
        }


        public static void AddListener(TableZoneEditor zoneEditor, IWeakEventListener listener)
        {
            CurrentManager.ProtectedAddListener(zoneEditor, listener);
        }


        public static void RemoveListener(TableZoneEditor zoneEditor, IWeakEventListener listener)
        {
            CurrentManager.ProtectedRemoveListener(zoneEditor, listener);
        }
    }
}
