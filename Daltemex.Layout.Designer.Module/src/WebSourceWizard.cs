/*
 * Builds a one-page wizard with an editable combo box of recently visited URIs above a Frame that
 * shows the chosen one. Setting Source moves the URI to the front of the history, adding it if
 * new, and selects it. That selection raises SelectionChanged, which navigates the Frame. Picking
 * an entry in the combo box sets only the backing field, so the history order stays as it was.
 */
using System;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using Daltemex.Controls;

namespace Daltemex.Presentation.Design
{
	class WebSourceWizard : Wizard
	{
		private ObservableCollection<Uri> _LastVisitedWebsites;
		
		private ComboBox _InputUrlComboBox;
		private Frame _WebFrame;

		private Uri _Source;
		public Uri Source
		{
			get { return _Source; }
			set
			{
				// Uri's equality operator compares values, so assigning an equal URI does nothing.
				if(_Source != value)
				{
					_Source = value;

					//move recent page on top
					int index = _LastVisitedWebsites.IndexOf(_Source);
					if (index == -1)
					{
						_LastVisitedWebsites.Insert(0, _Source);
					}
					else
					{
						_LastVisitedWebsites.Move(index, 0);
					}

					_InputUrlComboBox.SelectedItem = _Source;
				}
			}
		}

		public WebSourceWizard()
		{
			_LastVisitedWebsites = new ObservableCollection<Uri>();

			var page = new WizardPage { HasCancel = true };
			var grid = new Grid();

			grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
			grid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Star) });

			page.Content = grid;

			_InputUrlComboBox = new ComboBox 
			{
				IsEditable = true,
				Margin = new Thickness(4),
				ItemsSource = _LastVisitedWebsites
			};

			_InputUrlComboBox.SelectionChanged += _InputUrlComboBox_SelectionChanged;
			grid.Children.Add(_InputUrlComboBox);

			_WebFrame = new Frame
			{
				BorderThickness = new Thickness(1)
			};

			Grid.SetRow(_WebFrame, 1);
			grid.Children.Add(_WebFrame);

			FirstPage = page;
		}

		private void _InputUrlComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
		{
			var selected = _InputUrlComboBox.SelectedItem as Uri;
			if (selected != null)
			{
				_Source = selected;
			}
			// A null selection also clears the frame.
			_WebFrame.Source = selected;
		}
	}
}
