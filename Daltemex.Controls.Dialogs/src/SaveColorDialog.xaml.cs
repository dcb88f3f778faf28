using System;
using System.Windows;
using System.Windows.Media;
using Daltemex.Controls.Dialogs.Properties;

namespace Daltemex.Controls.Dialogs
{
	/// <summary>
	/// Interaction logic for SaveColorDialog.xaml
	/// </summary>
	public partial class SaveColorDialog : Window
	{
		/// <summary>Gets the color selected for this color to tag.</summary>
		public Color Color
		{
			// Reads back the SolidColorBrush that the setter creates.
			get { return (ColorBox.Fill as SolidColorBrush).Color; }
			set { ColorBox.Fill = new SolidColorBrush(value); }
		}

		/// <summary>Gets the text of the color tag.</summary>
		public string ColorTag => TagTextBox.Text;

		/// <summary>Create a new instance of the SaveColorDialog class.</summary>
		public SaveColorDialog()
		{
			InitializeComponent();
		}

		/// <summary>
		/// Setting DialogResult on a window opened with ShowDialog closes it, and ShowDialog
		/// returns that value.
		/// </summary>
		private void OKPressed(object sender, EventArgs e)
		{
			DialogResult = true;
		}
		private void CancelPressed(object sender, EventArgs e)
		{
			DialogResult = false;
		}

		private void Window_Loaded(object sender, RoutedEventArgs e)
		{
		}
	}
}
