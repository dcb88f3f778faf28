using System;
using System.Windows;
using System.Windows.Media.Imaging;

namespace Daltemex.Studio.Options
{
	/// <summary>
	/// Holds one options page's display data and raises OnShow the first time Show is called.
	/// OnApply and OnCancel are raised only once the page has been shown. Setting Shown to false
	/// from outside lets Show raise OnShow again.
	/// </summary>
	public class OptionsPagePropertiesBase
	{
		public OptionPages OptionsPage { get; set; }
		public BitmapImage Icon { get; set; }
		public string Title { get; set; }
		public FrameworkElement PageContent { get; set; }
		public bool Shown { get; set; }

		public void Show()
		{
			if (Shown)
				return;

			Shown = true;
			DoEvent(_OnShow);
		}

		public void Apply()
		{
			if (Shown)
				DoEvent(_OnApply);
		}

		public void Cancel()
		{
			if (Shown)
				DoEvent(_OnCancel);
		}

		/// <summary>
		/// Explicit backing fields let DoEvent receive each event's delegate list and invoke it
		/// with this page as sender.
		/// </summary>
		private EventHandler<EventArgs> _OnShow;
		private EventHandler<EventArgs> _OnApply;
		private EventHandler<EventArgs> _OnCancel;

		public event EventHandler<EventArgs> OnShow
		{
			add { _OnShow += value; }
			remove { _OnShow -= value; }
		}

		public event EventHandler<EventArgs> OnApply
		{
			add { _OnApply += value; }
			remove { _OnApply -= value; }
		}

		public event EventHandler<EventArgs> OnCancel
		{
			add { _OnCancel += value; }
			remove { _OnCancel -= value; }
		}

		private void DoEvent(EventHandler<EventArgs> handler)
		{
			if (handler != null)
				handler(this, new EventArgs());
		}
	}
}
