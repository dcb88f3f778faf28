/*
 * A split button whose CheckListItem entries open as its context menu, with a header that
 * summarises how many are checked. FieldFormat fills the list from a comma-separated string.
 * SelectedValue holds the checked texts joined by commas. Setting it checks the matching items and
 * rewrites the header. Checking or unchecking a box calls UpdateCount, which rebuilds
 * SelectedValue, and that change runs ValuePropertyChanged to refresh the header. CheckedItems
 * gives the same selection as a list.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Markup;

namespace Daltemex.Controls
{
    /// <summary>
    /// Interaction logic for DropDownCheckBox.xaml
    /// </summary>
    public partial class DropDownCheckBox : UserControl
    {
        #region Properties

        /// <summary>
        /// Every entry in SplitButton.Items must be a CheckListItem, or the casts in these loops
        /// throw. The getter returns checked texts in item order. The setter only checks items, by
        /// exact case-sensitive text and first match. Items not named in the value keep their
        /// state.
        /// </summary>
        public List<string> CheckedItems 
        {	get
			{	List<string> checkedTexts = new List<string>();
				
				foreach(CheckListItem item in SplitButton.Items)
				{	if (item.Checked)
					{	checkedTexts.Add(item.Text);	}
				}
				return checkedTexts;
			}
			set 
				{	foreach (string text in value)
					{	foreach(CheckListItem item in SplitButton.Items)
						{	if (item.Text == text)
							{	item.Checked = true;
								break;
							}
						}
					}
					// Syncs SelectedValue and the header with the new checks.
					UpdateCount();
				}
		}

        public string FieldFormat
        {
            get { return (string)GetValue(FieldFormatProperty); }
            set { SetValue(FieldFormatProperty, value); }
        }
        /// <summary>
        /// Default is empty. Each change goes to FormatPropertyChanged, which rebuilds the item
        /// list.
        /// </summary>
        public static readonly DependencyProperty FieldFormatProperty = DependencyProperty.Register("FieldFormat", typeof(string), typeof(DropDownCheckBox), new UIPropertyMetadata(string.Empty, FormatPropertyChanged));

        private static void FormatPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            DropDownCheckBox dropDown = d as DropDownCheckBox;
            try
            {
                // A null or empty value leaves the current items in place.
                if (dropDown != null && !string.IsNullOrEmpty((string)e.NewValue))
                {
                    // The split keeps spaces and empty entries. "A, B" gives the items "A" and "
                    // B".
                    string[] names = ((string)e.NewValue).Split(new char[] { ',' });
                    // Clearing drops every existing item and its check state before the new items
                    // are added.
                    dropDown.ClearItems();

                    foreach (var name in names)
                    {
                        CheckListItem item = new CheckListItem();
                        item.Text = name;
                        dropDown.AddItem(item);
                    }
                }
            }
            catch (InvalidCastException)
            {  }
        }

        public string SelectedValue
        {
            get { return (string)GetValue(SelectedValueProperty); }
            set { SetValue(SelectedValueProperty, value); }
        }
        /// <summary>
        /// The comma-joined checked texts, written by UpdateCount. Setting it checks items with a
        /// case-insensitive match (empty or null unchecks every item) and refreshes the header.
        /// </summary>
        public static readonly DependencyProperty SelectedValueProperty = DependencyProperty.Register("SelectedValue", typeof(string), typeof(DropDownCheckBox), new UIPropertyMetadata(string.Empty, ValuePropertyChanged));

        /// <summary>
        /// Matching here ignores case. It only checks items, and never unchecks those missing from
        /// the value. The count is the number of names that found an item.
        /// </summary>
        private static void ValuePropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            DropDownCheckBox dropDown = d as DropDownCheckBox;
            try
            {
                if (dropDown != null && !string.IsNullOrEmpty((string)e.NewValue))
                {
                    int count = 0;
                    string[] names = ((string)e.NewValue).Split(new char[] { ',' });

                    foreach (var name in names)
                    {
                        foreach (CheckListItem item in dropDown.SplitButton.Items)
                        {
                            if (String.Compare(item.Text, name, StringComparison.OrdinalIgnoreCase) == 0)
                            {
                                item.Checked = true;
                                count++;
                                break;
                            }
                        }
                    }
                    // For example, "a,b" against items "A", "B" and "C" checks two items and shows
                    // "2 items selected".
                    dropDown._TXTHeader.Text = string.Format("{0} items selected", count);
                }
                else
                {
                    // Unchecks every item and shows zero.
                    foreach (CheckListItem item in dropDown.SplitButton.Items)
                        item.Checked = false;
                    dropDown._TXTHeader.Text = "0 items selected";
                }
            }
            catch (InvalidCastException)
            { }
        }
        #endregion  //Properties


        #region Public Methods
        public DropDownCheckBox()
        {
            InitializeComponent();
        }


        public void AddItem(CheckListItem item)
        { SplitButton.Items.Add(item); }

        public void ClearItems()
        { SplitButton.Items.Clear(); }

        public void InsertItem(int index, CheckListItem item)
        { SplitButton.Items.Insert(index, item); }

        public void RemoveItem(CheckListItem item)
        { SplitButton.Items.Remove(item); }

        public void RemoveItem(int index)
        { SplitButton.Items.RemoveAt(index); }

        #endregion  //Public Methods

        #region Event Handlers

        private void CheckBox_Checked(object sender, RoutedEventArgs e)
        {	UpdateCount();
        }

        private void CheckBox_Unchecked(object sender, RoutedEventArgs e)
        {	UpdateCount();
        }

        private void SplitButton_Click(object sender, RoutedEventArgs e)
        {	
			// Opens only when there is something to show. The menu's minimum width is the button
			// width plus 4, so it is never narrower than the button.
			if (SplitButton.ContextMenu.Items.Count > 0)
			{	
				SplitButton.ContextMenu.MinWidth = SplitButton.ActualWidth + 4;
				SplitButton.ContextMenu.PlacementTarget = SplitButton;
				SplitButton.ContextMenu.IsOpen = true;
			}
        }
        
        /// <summary>
        /// Builds "A,B," from the checked items and trims the trailing comma to give "A,B". With
        /// nothing checked, it gives an empty string.
        /// </summary>
        private void UpdateCount()
        {   string ret = string.Empty;

			foreach (CheckListItem item in SplitButton.Items)
			{   if (item.Checked) { ret += string.Format("{0},", item.Text); }
			}

			if (!string.IsNullOrEmpty(ret))
				ret = ret.Substring(0, ret.LastIndexOf(","));

			// The change callback, and so the header refresh, runs only when this text differs
			// from the current value.
			SelectedValue = ret;
        }
        #endregion  //Event Handlers
    }
}
