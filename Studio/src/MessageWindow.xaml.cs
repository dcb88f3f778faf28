/*
 * A WPF dialog that binds its own dependency properties as its data context and shows a message,
 * an optional check box and one of two icons. Setting OptionMessage to non-empty text makes the
 * check box visible, and the caller reads OptionChecked after the dialog closes. IconType shows or
 * hides the two named images directly rather than through binding. The Close command and the
 * Loaded event are wired up in the constructor.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Input;

using Daltemex.Common;
using System.Runtime.CompilerServices;

namespace Daltemex.Studio
{
	public partial class MessageWindow : Window, INotifyPropertyChanged
	{
		public event PropertyChangedEventHandler PropertyChanged;

		private void OnPropertyChanged (
			String propertyName)
		{
			if (PropertyChanged != null) {
				PropertyChanged (this, new PropertyChangedEventArgs (propertyName));
			}
		}

		/// <summary>
		/// The Message text defaults to an empty string and has no change callback, so it only
		/// flows to whatever the XAML binds it to.
		/// </summary>
		public static readonly DependencyProperty MessageProperty = DependencyProperty.Register (
			"Message", typeof (string), typeof (MessageWindow), new UIPropertyMetadata (string.Empty));

		/// <summary>
		/// Every change to OptionMessage runs OptionMessagePropertyChanged, which keeps
		/// OptionCheckBoxVisible in step with it.
		/// </summary>
		public static readonly DependencyProperty OptionMessageProperty = DependencyProperty.Register (
			"OptionMessage", typeof (string), typeof (MessageWindow), new UIPropertyMetadata (string.Empty, OptionMessagePropertyChanged));

		/// <summary>
		/// This starts Collapsed, matching the empty default of OptionMessage, so no check box
		/// shows until option text is supplied.
		/// </summary>
		public static readonly DependencyProperty OptionCheckBoxVisibleProperty = DependencyProperty.Register (
			"OptionCheckBoxVisible", typeof (Visibility), typeof (MessageWindow), new UIPropertyMetadata (Visibility.Collapsed));

		public static readonly DependencyProperty OptionCheckedProperty = DependencyProperty.Register (
			"OptionChecked", typeof (bool), typeof (MessageWindow), new UIPropertyMetadata (false));

		public string Message
		{
			get { return (string) GetValue (MessageProperty); }
			set { SetValue (MessageProperty, value); }
		}

		public string OptionMessage
		{
			get { return (string) GetValue (OptionMessageProperty); }
			set { SetValue (OptionMessageProperty, value); }
		}

		public bool OptionChecked
		{
			get { return (bool) GetValue (OptionCheckedProperty); }
			set { SetValue (OptionCheckedProperty, value); }
		}

		public Visibility OptionCheckBoxVisible
		{
			get { return (Visibility) GetValue (OptionCheckBoxVisibleProperty); }
			set { SetValue (OptionCheckBoxVisibleProperty, value); }
		}

		private MessageWindowIcon _IconType;

		/// <summary>
		/// The setter only acts when the value differs from the current one. Assigning the enum's
		/// default value to a new window therefore leaves both images as the XAML set them.
		/// </summary>
		public MessageWindowIcon IconType
		{
			get
			{
				return _IconType;
			}

			set
			{
				if (_IconType != value)
				{
					_IconType = value;
					// Each case sets both images, so at most one is ever visible. A value not
					// listed here is stored but leaves the images unchanged.
					switch (value)
					{
						case MessageWindowIcon.None:
							_WarningImage.Visibility = Visibility.Collapsed;
							_InformationImage.Visibility = Visibility.Collapsed;
							break;
						case MessageWindowIcon.Information:
							_InformationImage.Visibility = Visibility.Visible;
							_WarningImage.Visibility = Visibility.Collapsed;
							break;
						case MessageWindowIcon.Warning:
							_InformationImage.Visibility = Visibility.Collapsed;
							_WarningImage.Visibility = Visibility.Visible;
							break;
					}
				}

			}
		
		}

		public MessageWindow ()
		{
			// DataContext is set to the window itself before InitializeComponent, so XAML bindings
			// resolve against this window's own properties.
			DataContext = this;
			InitializeComponent ();

			// The window handles ApplicationCommands.Close itself, so any control bound to that
			// command closes the dialog.
			CommandBindings.Add(new CommandBinding( ApplicationCommands.Close, ExecuteClose ));
			Loaded += MessageWindow_Loaded;
		}

		private static void OptionMessagePropertyChanged (DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			MessageWindow dlg = d as MessageWindow;
			string option = e.NewValue as string;

			if (dlg != null ) {

				// Both null and "" hide the check box. Any other text, even whitespace, shows it.
				if ( string.IsNullOrEmpty(option) )
				{
					dlg.OptionCheckBoxVisible = Visibility.Collapsed;
				}
				else
				{
					dlg.OptionCheckBoxVisible = Visibility.Visible;
				}
			}
		}

		void MessageWindow_Loaded (object sender, RoutedEventArgs e)
		{
			// This runs on Loaded rather than in the constructor, after the window has been
			// created and shown.
			WindowHelper.SetModalDialogWithNoIconSyle (this);
		}

		private void ExecuteClose(object sender, ExecutedRoutedEventArgs e)
		{
			Close();
		}
	}
}
