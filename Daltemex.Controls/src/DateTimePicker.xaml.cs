/*
 * Wraps a DevComponents DateTimeEditor in a user control and exposes its value as fixed-format
 * strings. The string properties read and write through the editor with "yyyy-MM-dd HH:mm:ss" or
 * its date or time part. SetInputType chooses the display format and whether the drop-down shows.
 * When the date changes, the value-changed handler keeps the time of day from the previous value,
 * which it remembers in OldValue.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using DevComponents.WpfEditors;
using DevComponents.WpfEditors.Primitives;

namespace Daltemex.Controls
{	/// <summary>
	/// Interaction logic for DateTimePicker.xaml
	/// </summary>
	public partial class DateTimePicker : UserControl
	{	public DateTimePicker()
		{	InitializeComponent();
			
			// The getters below read Value.Value, and reading that throws when the editor holds no
			// value.
			DateTimeEditor.ClearButtonVisibility = Visibility.Hidden;
		}

		#region Constructors
		#endregion

		/// <summary>
		/// The last value the handler accepted, in the full format. While it is empty, the first
		/// change is taken whole.
		/// </summary>
		private string OldValue = string.Empty;

		#region Properties
		
		public string DateTimeText
		{	
			get 
			{	return DateTimeEditor.Value.Value.ToString("yyyy-MM-dd HH:mm:ss");	}
		    set 
		    {	DateTimeEditor.Value = (DateTime.ParseExact(value, "yyyy-MM-dd HH:mm:ss", null));	}
		}
		
		public string DateText
		{	
			get 
			{	return DateTimeEditor.Value.Value.ToString("yyyy-MM-dd");	}
		    set 
		    {	DateTimeEditor.Value = (DateTime.ParseExact(value, "yyyy-MM-dd", null));	}
		}

		public string TimeText
		{	
			get 
			{	return DateTimeEditor.Value.Value.ToString("HH:mm:ss");	}
		    set 
		    {	DateTimeEditor.Value = (DateTimeEditor.Value ?? DateTime.Today).Date + DateTime.ParseExact(value, "HH:mm:ss", null).TimeOfDay;	}
		}
		
		#endregion

		#region Event Handling Methods

		/// <summary>
		/// When the date differs from OldValue's date, the new date takes OldValue's time. A value
		/// at 14:30:00, changed to another day that arrives at 00:00:00, becomes that day at
		/// 14:30:00. If assigning Value at the end raises this event again, that second pass finds
		/// the same date and leaves the value as it is.
		/// </summary>
		private void DateTimeEditor_ValueChanged(object sender, RoutedEventArgs e)
		{
		    string NewValue = DateTimeEditor.Value.Value.ToString("yyyy-MM-dd HH:mm:ss");


            if (!string.IsNullOrEmpty(OldValue))
            {
                // Both strings come from the same format, so each has exactly one space, between
                // the date and the time.
                string oldDate = OldValue.Substring(0, OldValue.IndexOf(' '));
                string newDate = NewValue.Substring(0, NewValue.IndexOf(' '));
                if (oldDate != newDate)
                {
                    NewValue = newDate + OldValue.Substring(OldValue.IndexOf(' '));
                }
            }

            OldValue = NewValue;

            DateTimeEditor.Value = (DateTime.ParseExact(NewValue, "yyyy-MM-dd HH:mm:ss", null));
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Only the Time type hides the drop-down. Any other enum value matches no case, and the
        /// editor is left unchanged.
        /// </summary>
        public void SetInputType(DateTimePickerTypeEnum type)
		{	switch (type)
			{
				case DateTimePickerTypeEnum.DateTime:
				    DateTimeEditor.CustomFormat = "yyyy-MM-dd HH:mm:ss";
					DateTimeEditor.ShowDropDown = true;
					break;

				case DateTimePickerTypeEnum.Date:
				    DateTimeEditor.CustomFormat = "yyyy-MM-dd";
					DateTimeEditor.ShowDropDown = true;
					break;
					
				case DateTimePickerTypeEnum.Time:
				    DateTimeEditor.CustomFormat = "HH:mm:ss";
					DateTimeEditor.ShowDropDown = false;
					break;

			}
		}
		#endregion

		#region Static
		#endregion
	}
}
