/*
 * Backs the upgrade window's bindings with a message, an OK command and visibility flags for the
 * OK button and two status images, raising PropertyChanged on each change. The two Ensure methods
 * switch the display between an information state and a warning state, and each also reveals the
 * OK button.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Input;

namespace Daltemex.Studio.Upgrade
{
	public class StudioUpgradeViewModel : INotifyPropertyChanged
	{


		public event PropertyChangedEventHandler PropertyChanged;

		private void OnPropertyChanged(String propertyName)
		{
			var handler = PropertyChanged;
			if (handler != null)
				handler(this, new PropertyChangedEventArgs(propertyName));
		}

		private string _message;
		public string Message
		{
			get { return _message; }
			set
			{
				// Setters return early on an unchanged value, so reassigning the same value raises
				// no PropertyChanged.
				if (_message == value) return;
				_message = value;
				OnPropertyChanged("Message");
			}
		}

		private Visibility _okButtonVisibility = Visibility.Collapsed;
		public Visibility OKButtonVisibility
		{
			get { return _okButtonVisibility; }
			set
			{
				if (_okButtonVisibility == value) return;
				_okButtonVisibility = value;
				OnPropertyChanged("OKButtonVisibility");
			}
		}

		private RoutedCommand _OKCommand;
		public RoutedCommand OKCommand
		{
			get { return _OKCommand; }
			set
			{
				if (OKCommand == value) return;
				_OKCommand = value;
				OnPropertyChanged("OKCommand");
			}
		}

		private bool _upgradeStarted;
		public bool UpgradeStarted
		{
			get { return _upgradeStarted; }
			set
			{
				if (_upgradeStarted == value) return;
				_upgradeStarted = value;
				OnPropertyChanged("UpgradeStarted");
			}
		}

		/// <summary>
		/// With no initializer this takes Visible, the enum's zero value, so the information image
		/// starts shown while the warning image and OK button start collapsed.
		/// </summary>
		private Visibility _infoImageVisibility;
		public Visibility InfoImageVisibility
		{
			get { return _infoImageVisibility; }
			set
			{
				if (_infoImageVisibility == value) return;
				_infoImageVisibility = value;
				OnPropertyChanged("InfoImageVisibility");
			}
		}

		private Visibility _warningImageVisibility = Visibility.Collapsed;
		public Visibility WarningImageVisibility
		{
			get { return _warningImageVisibility; }
			set
			{
				if (_warningImageVisibility == value) return;
				_warningImageVisibility = value;
				OnPropertyChanged("WarningImageVisibility");
			}
		}

		/// <summary>
		/// Both images are set explicitly, so exactly one of them is visible after the call,
		/// whatever state came before.
		/// </summary>
		public void EnsureOKInformation()
		{
			InfoImageVisibility = Visibility.Visible;
			WarningImageVisibility = Visibility.Collapsed;
			OKButtonVisibility = Visibility.Visible;
		}

		public void EnsureOKWarning()
		{
			WarningImageVisibility = Visibility.Visible;
			InfoImageVisibility = Visibility.Collapsed;
			OKButtonVisibility = Visibility.Visible;
		}
	}
}
