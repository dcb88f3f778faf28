using System;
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
                if (_CaptureCellValueAssignments != value)
                {
                    _CaptureCellValueAssignments = value;
                    if (_CaptureCellValueAssignments)
                    {
                        Cell.ValueAssigned += Cell_ValueAssigned;
                        WriteLine("Started capturing cell value assignments");
                    }
                    else
                    {
                        Cell.ValueAssigned -= Cell_ValueAssigned;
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
        /// Detaches from the static event; while attached, that event keeps this object reachable,
        /// so this runs only if the flag was already false.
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
            string details = ex.GetFullDetails() + System.Environment.NewLine + "Additional Info: " + additionalInfo;
            WriteLine(details);
        }
        
        public void WriteLine()
        {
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

        private void Cell_ValueAssigned(object sender, CellValueAssignmentEventArgs e)
        {
            WriteLine("Cell '" + e.CellFullPath + "' was assigned the value '" + e.Value + "'");
        }
    }
}
