/*
 * A WPF combo-box wrapper fills its inner `_singleChoiceCombo` from a comma-separated list and
 * keeps a string SelectedValue in step with the chosen item. Setting FieldFormat, which is
 * bindable, or Format clears and refills the items. Setting SelectedValue selects the item that
 * matches it ignoring case, or clears the selection. A user's selection flows back into
 * SelectedValue. The items must be filled before SelectedValue is set, or no match is found.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;

namespace Daltemex.Controls
{
	public partial class SingleChoiceCombo
	{
		/// <summary>
		/// Holds the last string given to Format; FieldFormat changes do not update it.
		/// </summary>
		private string _choices;

		/// <summary>
		/// Gets or sets the format values.
		/// </summary>
		/// <value>The format value sets.</value>
		public string Format
		{
			get { return _choices; }
			set { UpdateChoices(value); }
		}

		/// <summary>
		/// Work around since we can't bind directly to Format.
		/// </summary>
		public static readonly DependencyProperty FieldFormatProperty =
			DependencyProperty.Register("FieldFormat", typeof(string), typeof(SingleChoiceCombo),
				new UIPropertyMetadata(string.Empty, FormatPropertyChanged));

		public string FieldFormat
		{
			get
			{
				return (string)GetValue(FieldFormatProperty);
			}

			set
			{
				SetValue(FieldFormatProperty, value);
			}
		}

		public static readonly DependencyProperty SelectedValueProperty =
			DependencyProperty.Register("SelectedValue", typeof(string), typeof(SingleChoiceCombo),
				new UIPropertyMetadata(string.Empty, ValuePropertyChanged));

		public string SelectedValue
		{
			get
			{
				return (string)GetValue(SelectedValueProperty);
			}

			set
			{
				SetValue(SelectedValueProperty, value);
			}
		}

		public SingleChoiceCombo()
		{
			InitializeComponent();
		}

		private void UpdateChoices(string value)
		{
			_choices = value;
			// Empty entries are kept here, so "a,,b" gives three ComboBoxItems, one of them blank.
			var list = value.Split(',');

			//clear
			_singleChoiceCombo.Items.Clear();

			//add in the items
			foreach (var item in list)
			{
				//create the new item
				var cbi = new ComboBoxItem();

				//record the content
				cbi.Content = item;

				//add the item
				_singleChoiceCombo.Items.Add(cbi);
			}
		}

		/// <summary>
		/// Returns the item's own spelling of the first case-insensitive match, e.g.
		/// {"Red","Green"} with "green" gives "Green"; with no match it returns an empty string.
		/// </summary>
		private static string GetChoiceValueFromChoices(List<string> choices, string choice)
		{
			//search, ignoring case
			foreach (var item in choices)
			{
				if (item.Equals(choice, System.StringComparison.OrdinalIgnoreCase))
				{
					//return it
					return item;
				}
			}

			//no match
			return string.Empty;
		}
		#region Property Changed Events
		private static void FormatPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			SingleChoiceCombo fcb = d as SingleChoiceCombo;
			try
			{
				// A null or empty new value leaves the existing items unchanged.
				if (fcb != null && !string.IsNullOrEmpty((string)e.NewValue))
				{
					var list = ((string)e.NewValue).Split(',');

					//clear
					fcb._singleChoiceCombo.Items.Clear();

					//iterate and add it in
					foreach (var item in list)
					{
						// Skips entries left by doubled or trailing commas, so "a,,b," yields only
						// "a" and "b".
						if (!string.IsNullOrEmpty(item))
						{
							fcb._singleChoiceCombo.Items.Add(item);
						}
					}
				}
			}
			catch (System.InvalidCastException)
			{
			}
		}

		private static void ValuePropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			SingleChoiceCombo fcb = d as SingleChoiceCombo;
			try
			{
				// A null or empty value goes to the else branch, which clears the inner selection.
				if (fcb != null && !string.IsNullOrEmpty((string)e.NewValue))
				{
					//first, build a list of the contents
					var list = new List<string>();
					foreach (object obj in fcb._singleChoiceCombo.Items)
					{
						list.Add(obj.ToString());
					}

					//now get the choice value
					fcb._singleChoiceCombo.SelectedValue = GetChoiceValueFromChoices(list, (string)e.NewValue);
				}
				else
				{
					fcb._singleChoiceCombo.SelectedValue = string.Empty;
				}
			}
			catch (System.InvalidCastException)
			{
			}
		}
		#endregion

		private void _singleChoiceCombo_DropDownClosed(object sender, System.EventArgs e)
		{

		}

		private void _singleChoiceCombo_SelectionChanged(object sender, SelectionChangedEventArgs e)
		{
			try
			{
				// Only the first added item is used; a cleared selection (no added items) or an
				// item that is not a string throws, and the catch stores an empty string.
				SelectedValue = (string)e.AddedItems[0];
			}
			catch
			{
				SelectedValue = string.Empty;
			}
		}
	}
}
