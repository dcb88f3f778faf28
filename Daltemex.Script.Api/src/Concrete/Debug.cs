/*
 * Forwards script debug output to an injected listener and, while capture is on, logs each cell
 * value assignment through that same listener. Enabling capture adds a weak reference to a static
 * list that all instances share. The first entry subscribes one static handler to
 * Cell.ValueAssigned, and removing the last entry unsubscribes it. The shared handler copies the
 * live instances and then calls each one's handler. The finalizer turns capture off, so an
 * instance that has been collected leaves the shared list.
 */
using System;
using System.Collections.Generic;
using Daltemex.Script.Common;

namespace Daltemex.Script.Api.Concrete
{
    /// <summary>
    /// Script-facing debug output that forwards to an IDebugListener and can optionally log every
    /// cell value assignment.
    /// </summary>
    public class Debug : IDebug
    {        
        public bool CaptureCellValueAssignments 
        {
            get { return _CaptureCellValueAssignments; }
            // Cell.ValueAssigned is static, so the handler is attached only on a real change of
            // this flag to avoid double subscription and duplicate log lines.
            set
            {
                // Setting the current value again does nothing, so enabling twice adds only one
                // list entry.
                if (_CaptureCellValueAssignments != value)
                {
                    _CaptureCellValueAssignments = value;
                    if (_CaptureCellValueAssignments)
                    {
                        lock (_Capturing)
                        {
                            // For example, if two instances enable capture, the list holds two
                            // entries but there is only one subscription.
                            if (_Capturing.Count == 0)
                                Cell.ValueAssigned += Cell_ValueAssignedShared;
                            _Capturing.Add(new WeakReference(this));
                        }
                        WriteLine("Started capturing cell value assignments");
                    }
                    else
                    {
                        lock (_Capturing)
                        {
                            // Entries whose targets have been collected are removed as well, so
                            // the count below reaches zero once no live instance is capturing.
                            _Capturing.RemoveAll(w => { object t = w.Target; return t == null || t == this; });
                            if (_Capturing.Count == 0)
                                Cell.ValueAssigned -= Cell_ValueAssignedShared;
                        }
                        WriteLine("Stopped capturing cell value assignments");
                    }
                }
            }
        }
        
        public Debug(IDebugListener dl)
        {
            _DebugListener = dl;
        }
        
        /// <summary>
        /// Detaches from the static event; the event holds this object only weakly, so this runs
        /// even while capturing is enabled.
        /// </summary>
        ~Debug()
        {
            CaptureCellValueAssignments = false;
        }        
        
        public void Indent()
        {
            _DebugListener.Indent();
        }
        
        public void Unindent()
        {
            _DebugListener.Unindent();
        }
        
        public void Write(string s)
        {
            _DebugListener.Write(s);
        }
        
        /// <summary>
        /// Throws NullReferenceException for a null object.
        /// </summary>
        public void Write(object obj)
        {
            Write(obj.ToString());
        }
        
        public void WriteException(Exception ex)
        {
            string details = ex.GetFullDetails();
            WriteLine(details);            
        }
        
        public void WriteException(Exception ex, string additionalInfo)
        {
            // For example, an additionalInfo of "x" yields the details, a new line, then
            // "Additional Info: x".
            string details = ex.GetFullDetails() + System.Environment.NewLine + "Additional Info: " + additionalInfo;
            WriteLine(details);
        }
        
        public void WriteLine()
        {
            // A blank line is still committed through the listener as its own message.
            WriteLine(string.Empty);
        }
        
        public void WriteLine(string s)
        {
            _DebugListener.WriteLine(s);
        }
        
        public void WriteLine(object obj)
        {
            WriteLine(obj.ToString());
        }
        
        private readonly IDebugListener _DebugListener;
        
        private bool _CaptureCellValueAssignments;

        /// <summary>
        /// The list is static so that a single event subscription serves every instance. The weak
        /// references stop the list from keeping instances alive.
        /// </summary>
        private static readonly List<WeakReference> _Capturing = new List<WeakReference>();

        private static void Cell_ValueAssignedShared(object sender, CellValueAssignmentEventArgs e)
        {
            // Live instances are copied out while the lock is held and are called only after it is
            // released, so no listener output runs under the lock.
            List<Debug> targets = new List<Debug>();
            lock (_Capturing)
            {
                foreach (WeakReference w in _Capturing)
                {
                    Debug d = w.Target as Debug;
                    if (d != null)
                        targets.Add(d);
                }
            }
            foreach (Debug d in targets)
                d.Cell_ValueAssigned(sender, e);
        }

        private void Cell_ValueAssigned(object sender, CellValueAssignmentEventArgs e)
        {
            // The value is joined by string concatenation, so a null value shows as nothing
            // between the quotes.
            WriteLine("Cell '" + e.CellFullPath + "' was assigned the value '" + e.Value + "'");
        }
    }
}
