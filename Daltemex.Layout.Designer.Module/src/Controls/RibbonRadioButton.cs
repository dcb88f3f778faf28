/*
 * Gives a ribbon drop-down button radio-button behaviour: checking one button unchecks the others
 * it is grouped with. Buttons with a GroupName are tracked in a per-thread table that maps each
 * name to a list of weak references. OnGroupNameChanged keeps that table current through Register
 * and Unregister. Checking a named button unchecks the checked members of its group that share its
 * logical Parent. Buttons with an empty GroupName are grouped instead with their ungrouped
 * siblings under the same logical parent. Weak references keep the table from holding buttons
 * alive, and dead entries are pruned whenever a list is scanned or changed.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using DevComponents.WpfRibbon;

namespace Daltemex.Presentation.Design.Controls
{
    /// <summary>
    /// Created because CheckBox is sealed in the Ribbon library, so can't use DropDown and CheckBox simultaneously.
    /// Also partially taken from the RadioButton source
    /// </summary>
    public class RibbonRadioButton : ButtonDropDown
    {
        #region Constructors

        static RibbonRadioButton()
        {
            // Shares RadioButton's GroupName property rather than registering a new one, with an
            // empty-string default and OnGroupNameChanged as the callback on this type.
            GroupNameProperty = RadioButton.GroupNameProperty.AddOwner(typeof(RibbonRadioButton), new FrameworkPropertyMetadata(string.Empty, OnGroupNameChanged));
        }

        #endregion

        #region Fields

        /// <summary>
        /// DependencyProperty for the <see cref="GroupName"/> property.
        /// </summary>
        public static readonly DependencyProperty GroupNameProperty;

        /// <summary>
        /// Each thread gets its own table, created lazily on first use; it maps a group name to an
        /// ArrayList of WeakReference entries.
        /// </summary>
        [ThreadStatic]
        private static Hashtable _GroupNameToElements;

        #endregion

        #region Properties

        /// <summary>
        /// Gets or sets the GroupName property.
        /// </summary>
        [Localizability(LocalizationCategory.NeverLocalize)]
        [DefaultValue("")]
        public string GroupName
        {
            get { return (string)GetValue(GroupNameProperty); }
            set { SetValue(GroupNameProperty, value); }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Called when this <see cref="ToggleButton"/> is checked.
        /// </summary>
        /// <param name="e">we need this! :)</param>
        protected override void OnChecked(System.Windows.RoutedEventArgs e)
        {
            // Other buttons are unchecked before the base handling for this check runs.
            UpdateRadioButtonGroup();
            base.OnChecked(e);
        }

        private void UpdateRadioButtonGroup()
        {
            string groupName = this.GroupName;
            DependencyObject parent = this.Parent;

            if (!string.IsNullOrEmpty(groupName))
            {
                if (_GroupNameToElements == null)
                {
                    _GroupNameToElements = new Hashtable(1);
                }
                lock (_GroupNameToElements)
                {
                    var elements = (ArrayList)_GroupNameToElements[groupName];

                    // The index advances only when no entry was removed, so removing a dead
                    // reference does not skip the next entry.
                    for (int i = 0; i < elements.Count; )
                    {
                        WeakReference weakref = (WeakReference)elements[i];
                        RibbonRadioButton element = weakref.Target as RibbonRadioButton;
                        if (element == null)
                        {
                            elements.RemoveAt(i);
                            continue;
                        }
                        // The same name under a different Parent counts as a separate group, so
                        // buttons elsewhere with that name stay checked.
                        if (element != this && element.IsChecked && parent == element.Parent)
                        {
                            element.IsChecked = false;
                        }
                        i++;
                    }
                }
            }

            else if (parent != null)
            {
                // Only direct logical children of the parent are examined, and only those with no
                // group name are unchecked, so siblings in named groups are left alone.
                foreach (object child in LogicalTreeHelper.GetChildren(parent))
                {
                    RibbonRadioButton otherButton = child as RibbonRadioButton;

                    if (otherButton != null && otherButton != this
                        && string.IsNullOrEmpty(otherButton.GroupName)
                        && otherButton.IsChecked)
                    {
                        otherButton.IsChecked = false;
                    }
                }
            }
        }

        private static void OnGroupNameChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            RibbonRadioButton radioButton = (RibbonRadioButton)d;

            string oldGroupName = (string)e.OldValue;
            string newGroupName = (string)e.NewValue;

            // The old name is removed before the new one is added, and empty names are never
            // stored. Example: changing from "A" to an empty name only unregisters the button from
            // "A".
            if (newGroupName != oldGroupName)
            {
                if (!string.IsNullOrEmpty(oldGroupName))
                {
                    Unregister(oldGroupName, radioButton);
                }
                if (!string.IsNullOrEmpty(newGroupName))
                {
                    Register(newGroupName, radioButton);
                }
            }
        }

        #region Registration Methods

        private static void PurgeDead(ArrayList elements, object elementToRemove)
        {
            int i = 0;
            while (i < elements.Count)
            {
                WeakReference weakref = (WeakReference)elements[i];
                object wr_target = weakref.Target;
                // Matches by reference; passing null as elementToRemove removes only dead entries.
                if (wr_target == null || wr_target == elementToRemove)
                {
                    //dead or the element to remove: remove
                    elements.RemoveAt(i);
                }
                else
                {
                    i++;
                }
            }
        }

        private static void Unregister(string groupName, RibbonRadioButton radioButton)
        {
            if (_GroupNameToElements != null)
            {
                lock (_GroupNameToElements)
                {
                    var elements = (ArrayList)_GroupNameToElements[groupName];
                    if (elements != null)
                    {
                        PurgeDead(elements, radioButton);
                        if (elements.Count == 0)
                        {
                            // Dropping the emptied list keeps the table free of groups that have
                            // no members.
                            _GroupNameToElements.Remove(groupName); //empty
                        }
                    }
                }
            }
        }

        private static void Register(string groupName, RibbonRadioButton radioButton)
        {
            if (_GroupNameToElements == null)
            {
                _GroupNameToElements = new Hashtable(1);
            }
            lock (_GroupNameToElements)
            {
                var elements = (ArrayList)_GroupNameToElements[groupName];
                if (elements == null)
                {
                    // The first member of a group creates that group's list.
                    elements = new ArrayList(1);
                    _GroupNameToElements[groupName] = elements;
                }
                else
                {
                    // An existing list is pruned of dead entries before the new reference is
                    // appended.
                    PurgeDead(elements, null);
                }
                elements.Add(new WeakReference(radioButton));
            }
        }

        #endregion

        #endregion
    }
}
