/*
 * Pairs an Identity with its access-attributes container and reports changes to either through
 * PropertyChanged. Changes raised inside the container are passed on as a change of "Permission",
 * but only while at least one outside handler is attached. The custom event accessors count
 * handlers: the first add hooks the container and the last remove unhooks it. Replacing Permission
 * while handlers exist moves that hook from the old container to the new one, so only the current
 * container is listened to.
 */
using System;
using System.ComponentModel;
using Daltemex.BackboneShared;

namespace Daltemex.Permission.Manager
{
    public class IdentityAccessHolder : INotifyPropertyChanged
    {
        /// <summary>
        /// Number of handlers attached through the public PropertyChanged accessors; while it is
        /// above zero, the container in _Permission carries this object's forwarding handler.
        /// </summary>
        private int _EventReferenceCount = 0;

        private Identity _CoreIdentity;
        private AccessAtributesContainer _Permission;

        public Identity CoreIdentity
        {
            get { return _CoreIdentity; }
            set
            {
                _CoreIdentity = value;
                OnPropertyChanged("CoreIdentity");
            }
        }
        public AccessAtributesContainer Permission
        {
            get { return _Permission; }
            set
            {
                // Detaching from the old container before replacing it stops a replaced container
                // from still raising "Permission" on this holder.
                if (_EventReferenceCount > 0 && _Permission != null)
                {
                    _Permission.PropertyChanged -= new PropertyChangedEventHandler(Permission_PropertyChanged);
                }
                _Permission = value;
                if (_EventReferenceCount > 0 && _Permission != null)
                {
                    _Permission.PropertyChanged += new PropertyChangedEventHandler(Permission_PropertyChanged);
                }
                OnPropertyChanged("Permission");
            }
        }
        /// <summary>
        /// Has no field or change notification of its own; it reflects whatever CoreIdentity
        /// currently holds.
        /// </summary>
        public String Name { get { return this._CoreIdentity.Name; } }

        //=================== Constructor ===========================
        public IdentityAccessHolder(Identity id)
        {
            this.CoreIdentity = id;
            // Assigned to the field rather than the property: no handler can be attached yet in
            // the constructor, so there is nothing to hook or notify.
            this._Permission = new AccessAtributesContainer();
        }

        //================== Private Methods ========================
        private void Permission_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Any property change inside the container is reported as a change of the whole
            // Permission property, so bindings on it re-read the value.
            OnPropertyChanged("Permission");
        }

        /// <summary>
        /// Runs once per added handler, but only the step from 0 to 1 subscribes to the container.
        /// For example, three adds give a count of 3 and a single subscription.
        /// </summary>
        private void IncrementEventRefCount()
        {
            _EventReferenceCount++;
            if (_EventReferenceCount == 1)
            {
                _Permission.PropertyChanged += new PropertyChangedEventHandler(Permission_PropertyChanged);
            }

        }

        /// <summary>
        /// The guard keeps the count from going below zero on an extra remove; only the drop from 1
        /// to 0 unhooks the container.
        /// </summary>
        private void DecrementEventRefCount()
        {
            if (_EventReferenceCount > 0)
            {
                _EventReferenceCount--;
                if (_EventReferenceCount == 0)
                {
                    _Permission.PropertyChanged -= new PropertyChangedEventHandler(Permission_PropertyChanged);
                }
            }
        }
        /// <summary>
        /// Custom accessors let adding or removing a handler drive the reference count, while the
        /// handlers themselves are kept in the private backing event.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged
        {
            add
            {
                _PropertyChanged += value;
                IncrementEventRefCount();
            }
            remove
            {
                _PropertyChanged -= value;
                DecrementEventRefCount();
            }
        }
        private event PropertyChangedEventHandler _PropertyChanged;
        private void OnPropertyChanged(string propertyName)
        {
            // The delegate is copied to a local before the null check, so the check and the call
            // see the same handler list.
            var handlers = _PropertyChanged;
            if (handlers != null)
            {
                handlers(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }
}
