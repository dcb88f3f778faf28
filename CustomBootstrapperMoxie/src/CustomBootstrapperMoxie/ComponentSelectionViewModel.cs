/*
 * Wraps a Component tree in view-model nodes for a tri-state checkbox tree. The constructor
 * mirrors the hierarchy and gives each node a link to its parent. Setting IsChecked pushes the
 * state down to eligible children of the two named group nodes. It then climbs through
 * VerifyCheckState, so each ancestor becomes true, false or null from its children. Expanding a
 * node expands its ancestors, and PropertyChanged reports IsChecked and IsExpanded to the view.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.Remoting.Contexts;

namespace CustomBootstrapperMoxie
{
    public class ComponentSelectionViewModel : INotifyPropertyChanged
    {
        #region Fields

        private readonly List<ComponentSelectionViewModel> _children;
        private readonly ComponentSelectionViewModel _parent;
        private Component _Component;
        private bool? _isChecked = false;
        private bool _isEnabled = true;
        private bool? _isPreviouslyChecked = false;
        private bool _isExpanded;
        private bool _IsInstalled;
        private bool _IsUpgrade;
        private bool _isInitiallySelected;

        #endregion

        #region Constructors

        public ComponentSelectionViewModel(Component component)
            : this(component, null)
        { }

        public ComponentSelectionViewModel(Component component, ComponentSelectionViewModel parent)
        {
            _parent = parent;
            _Component = component;
            // ToList copies the wrapped child set, so components added to Component.Children later
            // get no wrapper, and null children are dropped.
            _children = _Component.Children.Where(child => child != null).Select(child => new ComponentSelectionViewModel(child, this)).ToList();
        }

        #endregion

        #region Events

        /// <summary>
        /// Only IsChecked and IsExpanded changes raise this event; the other setters write
        /// silently.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged
        {
            add { _PropertyChanged += value; }
            remove { _PropertyChanged -= value; }
        }
        private event PropertyChangedEventHandler _PropertyChanged;
        public event EventHandler TreeViewItemChecked;
        #endregion
        #region Properties
        public List<ComponentSelectionViewModel> Children
        {
            get { return _children; }
        }

        public double Cost
        {
            get { return _Component.Cost; }
        }

        public string DisplayName
        {
            get { return _Component.DisplayName; }
            set { _Component.DisplayName = value; }
        }

        public string FolderName
        {
            get { return _Component.FolderName; }
            set { _Component.FolderName = value; }
        }

        /// <summary>
        /// Updates children and ancestors, then raises TreeViewItemChecked, even when the value was
        /// unchanged and SetIsChecked returned early.
        /// </summary>
        public bool? IsChecked
        {
            get { return _isChecked; }
            set
            {
                SetIsChecked(value, true, true);
                OnTreeViewItemChecked();
            }
        }

        public bool IsEnabled
        {
            set { _isEnabled = value; }
            get { return _isEnabled; }
        }

        public bool IsExpanded
        {
            get
            {
                return _isExpanded;
            }
            // Collapsing affects only this node, and the notification fires only when the value
            // really changes.
            set
            {
                if (value != _isExpanded)
                {
                    _isExpanded = value;
                    this.OnPropertyChanged("IsExpanded");
                }

                // Expand all the way up to the root.
                if (_isExpanded && _parent != null)
                    _parent.IsExpanded = true;
            }
        }

        public bool IsInitiallySelected
        {
            get { return _isInitiallySelected; }
            private set { _isInitiallySelected = value; }
        }

        public bool IsInstalled
        {
            get { return _IsInstalled; }
            set { _IsInstalled = value; }
        }

        public bool? IsPreviouslyChecked
        {
            get { return _isPreviouslyChecked; }
            set { _isPreviouslyChecked = value; }
        }

        public bool IsUpgrade
        {
            get { return _IsUpgrade; }
            set { _IsUpgrade = value; }
        }

        public string Name
        {
            get { return _Component.Name; }
            set
            {
                _Component.Name = value;
            }
        }

        #endregion

        #region Methods

        protected void OnPropertyChanged(string propertyName)
        {
            if (_PropertyChanged != null)
            {
                _PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        protected void OnTreeViewItemChecked()
        {
            if (this.TreeViewItemChecked != null)
            {
                TreeViewItemChecked(this, new EventArgs());
            }
        }

        private void DetermineCheckState()
        {
            bool? selectedState = null;

            if (_parent.Children.Count(x => x.IsChecked == true) == _parent.Children.Count)
            {
                selectedState = true;
            }

            if (_parent.Children.Count(x => x.IsChecked == false) == _parent.Children.Count)
            {
                selectedState = false;
            }

            _parent.IsChecked = selectedState;
        }

        /// <summary>
        /// The flags set the direction. The public setter passes (true, true), a cascade writes
        /// children with (false, false), and VerifyCheckState passes (false, true) while climbing
        /// up. So a cascade never re-verifies the parent once per child, and an ancestor update
        /// never pushes back down.
        /// </summary>
        private void SetIsChecked(bool? value, bool updateChildren, bool updateParent)
        {
            if (value == _isChecked)
                return;
            // An installed node keeps its stored state, and the steps below then use that stored
            // value.
            if (IsInstalled == false)
            {
                _isChecked = value;

                // Both flags are false only for a child written by a group cascade, so
                // IsPreviouslyChecked records the state that cascade imposed.
                if (!updateChildren && !updateParent)
                {
                    _isPreviouslyChecked = _isChecked;
                }
            }
            // A null state is never pushed down, and Name must be non-null here or Equals throws.
            // Nodes whose name matches neither resource string change no children.
            if (updateChildren && _isChecked.HasValue)
            {
                if (Name.Equals(CustomBootstrapperMoxie.Properties.Resources.MoxieComponents, StringComparison.InvariantCultureIgnoreCase))
                {
                    foreach (ComponentSelectionViewModel child in this.Children)
                    {
                        // A mixed child counts as unchecked, so checking the group sets it to
                        // true; installed, upgrade and disabled children are left alone.
                        if (!child.IsInstalled && !child.IsUpgrade && child.IsEnabled && child.IsChecked.GetValueOrDefault() != _isChecked)
                        {
                            child.SetIsChecked(_isChecked, false, false);
                        }
                    }
                }
                else if (Name.Equals(CustomBootstrapperMoxie.Properties.Resources.DataSuiteComponents, StringComparison.InvariantCultureIgnoreCase))
                {
                    foreach (ComponentSelectionViewModel child in this.Children)
                    {
                        // This group skips only installed children, so upgrade and disabled ones
                        // still follow it.
                        if (!child.IsInstalled && child.IsChecked.GetValueOrDefault() != _isChecked)
                        {
                            child.SetIsChecked(_isChecked, false, false);
                        }
                    }
                }
            }

            // Runs after the cascade, so the parent sees this node's new value when it works out
            // its own state again.
            if (updateParent && _parent != null)
                _parent.VerifyCheckState();

            this.OnPropertyChanged("IsChecked");
        }

        /// <summary>
        /// When all children are equal the result is their value, and any difference gives null:
        /// [true, true] gives true, [true, false] gives null, and no children leaves null. The
        /// result is applied without touching children and keeps climbing to the root.
        /// </summary>
        private void VerifyCheckState()
        {
            bool? state = null;
            for (int i = 0; i < this.Children.Count; ++i)
            {
                bool? current = this.Children[i].IsChecked;
                if (i == 0)
                {
                    state = current;
                }
                else if (state != current)
                {
                    state = null;
                    break;
                }
            }
            this.SetIsChecked(state, false, true);
        }
        #endregion
    }
}
