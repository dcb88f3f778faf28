/*
 * Lets several objects hook one DisposeRequested event and releases them together when Dispose
 * raises it. It holds no resources of its own and does not implement IDisposable, so each Dispose
 * call raises the event again.
 */
using System;

namespace Daltemex.Script.Api.Concrete
{
    public class Disposer 
    {
        private EventHandler _DisposeRequested;

        public event EventHandler DisposeRequested
        {
            add { _DisposeRequested += value; }
            remove { _DisposeRequested -= value; }
        }

        private void OnDisposeRequested()
        {
            if (_DisposeRequested != null)
            {
                _DisposeRequested(this, new EventArgs());
            }
        }
        
        public void Dispose()
        {
            OnDisposeRequested();
        }
    }
}
