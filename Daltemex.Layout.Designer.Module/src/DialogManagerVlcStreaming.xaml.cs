/*
 * A dialog window that lets the user type or paste a stream address and preview it in an embedded
 * VLC player. The Source dependency property holds the dialog's state: the text box, the paste
 * command and the change callback all write to it, and each non-null change reopens and plays the
 * stream through UpdatePlayer. Paste is enabled only when clipboard text contains "://", and the
 * preview command, bound to BrowseForward, applies the same test to Source. The player is created
 * in the constructor, hosted in _StreamPreview, and detached and disposed when the window closes.
 */
using System;
using System.CodeDom.Compiler;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Markup;
using Daltemex.Common;
using Daltemex.Moxie.PropertyEditor;
using Daltemex.Presentation.Zones.Resources;

namespace Daltemex.Presentation.Design
{
	/// <summary>
	///     Interaction logic for DialogManagerVlcStreaming.xaml
	/// </summary>
	public partial class DialogManagerVlcStreaming : Window
	{
		#region Source (DependencyProperty)

		public static readonly DependencyProperty SourceProperty =
			DependencyProperty.Register("Source", typeof (string), typeof (DialogManagerVlcStreaming),
				new UIPropertyMetadata(null, SourcePropertyChanged));

		public string Source
		{
			get { return (string)GetValue(SourceProperty); }
			set { SetValue(SourceProperty, value); }
		}

		#endregion

		private VlcMoviePlayer _streamPlayer;

		public DialogManagerVlcStreaming()
		{
			// The DataContext is set before InitializeComponent so that the XAML bindings resolve
			// against this window's own properties from the first load.
			DataContext = this;
			InitializeComponent();

			_streamPlayer = new VlcMoviePlayer();
			_StreamPreview.Child = _streamPlayer;

			CommandBindings.Add(new CommandBinding(ApplicationCommands.Paste, ExecutePaste, CanExecutePaste));
			CommandBindings.Add(new CommandBinding(NavigationCommands.BrowseForward, ExecutePreview, CanExecutePreview));
		}

		protected override Size ArrangeOverride(Size arrangeBounds)
		{
			Size retVal = base.ArrangeOverride(arrangeBounds);

			return retVal;
		}

		protected override void OnClosed(EventArgs e)
		{
			base.OnClosed(e);

			// The player is detached from its host before disposal. Nulling the field afterwards
			// makes any later UpdatePlayer call return early instead of touching a disposed
			// player.
			_StreamPreview.Child = null;
			var disposablePlayer = _streamPlayer as IDisposable;
			if (disposablePlayer != null)
			{
				disposablePlayer.Dispose();
			}
			_streamPlayer = null;
		}

		private void Button_Click(object sender, RoutedEventArgs e)
		{
			// Setting DialogResult to true closes a window opened with ShowDialog and reports
			// acceptance to the caller.
			DialogResult = true;
		}

		private void CanExecutePaste(object sender, CanExecuteRoutedEventArgs e)
		{
			string clipboardData = string.Empty;

			// Clipboard access failures, which surface as ExternalException, are swallowed, so the
			// command simply stays disabled with empty text.
			try
			{
				bool dataPresent = Clipboard.ContainsData(DataFormats.Text);

				if (dataPresent)
				{
					clipboardData = Clipboard.GetText();
				}
			}
			catch (ExternalException)
			{
			}

			// Only text containing a scheme separator counts as a stream address. Plain text such
			// as "stream1" keeps Paste disabled.
			e.CanExecute = !string.IsNullOrEmpty(clipboardData) && clipboardData.Contains("://");
		}

		private void CanExecutePreview(object sender, CanExecuteRoutedEventArgs e)
		{
			string clipboardData = Source;
			e.CanExecute = !string.IsNullOrEmpty(clipboardData) && clipboardData.Contains("://");
		}

		private void Editor_Loaded(object sender, RoutedEventArgs e)
		{
			var editor = sender as TextBox;
			if (editor == null)
			{
				return;
			}

			// An address already set before the editor loads is copied into it and the editor is
			// made visible. Focus is given to the editor in either case.
			if (!string.IsNullOrEmpty(Source))
			{
				editor.Text = Source;
				editor.Visibility = Visibility.Visible;
			}

			editor.Focus();
		}

		private void Editor_OnLostFocus(object sender, RoutedEventArgs e)
		{
			var editor = sender as TextBox;
			if (editor == null)
			{
				return;
			}

			// Writing to Source triggers the change callback, so leaving the editor restarts the
			// preview when the text differs.
			Source = editor.Text;
		}

		private void ExecutePaste(object sender, ExecutedRoutedEventArgs e)
		{
			try
			{
				bool dataPresent = Clipboard.ContainsData(DataFormats.Text);

				if (dataPresent)
				{
					Source = Clipboard.GetText();
				}
			}
			catch (ExternalException)
			{
			}
		}

		private void ExecutePreview(object sender, ExecutedRoutedEventArgs e)
		{
			UpdatePlayer();
		}

		private static void SourcePropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			var manager = d as DialogManagerVlcStreaming;
			if (manager != null)
			{
				// The dependency property system only calls this when the value actually changes.
				// A null new value leaves the player untouched, and any other string restarts
				// playback.
				var source = e.NewValue as string;
				if (source != null)
				{
					manager.Source = source;
					manager.UpdatePlayer();
				}
			}
		}

		private void Window_Loaded(object sender, RoutedEventArgs e)
		{
			WindowHelper.RemoveMinMax(this);
		}

		private void _SourceTextBox_KeyDown(object sender, KeyEventArgs e)
		{
		}

		private void Source_OnSelectionChanged(object sender, RoutedEventArgs e)
		{
			// This fires on caret moves as well as edits, but an unchanged text causes no property
			// change and so no restart of the preview.
			Source = ((TextBox)sender).Text;
		}

		private void UpdatePlayer()
		{
			if (_streamPlayer == null || string.IsNullOrEmpty(Source.ToString()))
			{
				return;
			}

			// Text that is not an absolute URI makes the Uri constructor throw. Any failure from
			// opening or playing is swallowed, leaving the player as it was.
			try
			{
				var media = new Uri(Source);
				_streamPlayer.Controller.Open(media);
				_streamPlayer.Controller.Play();
			}
			catch (Exception)
			{
			}
		}
	}
}
