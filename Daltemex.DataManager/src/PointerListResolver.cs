/*
 * Waits for a set of data pointers to finish resolving and raises ListResolved once none are left
 * pending. Resolve subscribes to each pointer that is not valid and is not a revision or
 * registry-root pointer, and counts them. OnPointerResolved unsubscribes, lowers that count, and
 * raises ItemResolved or ListResolved. The pending count is shared state that each Resolve call
 * resets.
 */
using System;
using System.Collections.Generic;
using Daltemex.Data;


namespace Daltemex.DataManager
{
    internal class PointerListResolver
    {
        BackboneConnection _Conn;
        int refCountPointersPendingResolution;

        HashSet<BackboneDataPointer> _PointerList;
        public HashSet<BackboneDataPointer> PointerList 
        {
            get { return _PointerList; }
            set { _PointerList = value; }
        }

        public PointerListResolver(BackboneConnection conn, HashSet<BackboneDataPointer> pList)
        {
            _Conn = conn;
            _PointerList = pList;
        }

        public void Resolve()
        {
            // Both a null list and a list with nothing to wait for raise ListResolved
            // synchronously, before Resolve returns.
            refCountPointersPendingResolution = 0;
            // Check if we have an null or empty list
            if (_PointerList == null )
            {
                OnListResolved();
                return;
            }

            // Exclude all revisions pointers and resolve the rest
            foreach (BackboneDataPointer p in _PointerList)
            {
                if (p != null)
                {
                    if (!p.IsValid && p.Type != PointerType.DataItemRevision
                        && p.Type != PointerType.DataFolderRevision && p.Type != PointerType.RegistryRoot)
                    {
                        p.PointerResolved += new System.EventHandler<PointerResolvedEventArgs>(OnPointerResolved);
                        // Example: three unresolved item pointers give a count of 3, and the third
                        // OnPointerResolved call brings it to 0.
                        refCountPointersPendingResolution++;
                    }
                }
            }

            if (refCountPointersPendingResolution == 0)
            {
                OnListResolved();
            }
        }


        private void OnPointerResolved(object sender, PointerResolvedEventArgs e)
        {
            var p = sender as BackboneDataPointer;
            // A new delegate for the same method and target compares equal, so this removes the
            // handler that was added earlier.
            p.PointerResolved -= new System.EventHandler<PointerResolvedEventArgs>(OnPointerResolved);

            refCountPointersPendingResolution--;
            if (refCountPointersPendingResolution == 0)
            {
                OnListResolved();
            }
            else
            {
                // The last pointer raises ListResolved instead of this event, so ItemResolved
                // fires one time fewer than the pending count, with empty event arguments.
                OnListItemResolved(p);             
            }

        }

        private event EventHandler<EventArgs> _ItemResolved;
        public event EventHandler<EventArgs> ItemResolved
        {
            add { _ItemResolved += value; }
            remove { _ItemResolved -= value; }
        }

        private event EventHandler<EventArgs> _ListResolved;
        public event EventHandler<EventArgs> ListResolved
        {
            add { _ListResolved += value; }
            remove { _ListResolved -= value; }
        }

        private void OnListResolved()
        {
            EventHandler<EventArgs> h = this._ListResolved;
            if (h != null)
                h(this, new EventArgs());
        }

        private void OnListItemResolved(BackboneDataPointer p)
        {
            EventHandler<EventArgs> h = this._ItemResolved;
            if (h != null)
                h(this, new EventArgs());
        }
    }
}
