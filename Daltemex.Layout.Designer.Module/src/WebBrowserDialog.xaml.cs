/*
 * Hosts a WPF WebBrowser in a dialog where the user picks a web or file source and a selection
 * region of the page. Setting Source resolves its data item through a DataReferenceChain, and that
 * chain's FileLocationChanged event drives navigation. Each finished navigation writes the new URI
 * back into Source with _IgnoreUpdate set, so the write does not start another navigation. An
 * owned WebCoverWindow overlays the browser and holds the selection rectangle, which ResizePopup
 * clamps to the browser area after every navigation and arrange pass. On closing, the scroll
 * offset and viewport size are stored in BrowserBounds, and the selection is clipped into
 * VisibleRectangle, which is scaled by WebZone.DpiFactor.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Media.Animation;
using System.Windows.Navigation;
using System.Windows.Input;
using System.Windows.Controls;
using Daltemex.Common;
using Daltemex.Data;
using Daltemex.Presentation.Data;
using Daltemex.Presentation.Design.Controls;
using mshtml;
using Daltemex.Presentation.Zones;

namespace Daltemex.Presentation.Design
{
	/// <summary>
	/// Interaction logic for WebBrowserDialog.xaml
	/// </summary>
	public partial class WebBrowserDialog : Window
	{
		#region fields
		/// <summary>
		/// Changes go through SourcePropertyChanged, which navigates or clears the browser unless
		/// _IgnoreUpdate is set.
		/// </summary>
		public static readonly DependencyProperty SourceProperty = DependencyProperty.Register("Source", typeof(IDataReference), typeof(WebBrowserDialog),  new UIPropertyMetadata(null, SourcePropertyChanged));
		/// <summary>
		/// The top-left of this rectangle is the document scroll offset and its size is the browser
		/// viewport; a change scrolls the document and resizes the window to fit.
		/// </summary>
		public static readonly DependencyProperty BrowserBoundsProperty = DependencyProperty.Register("BrowserBounds", typeof(Rect), typeof(WebBrowserDialog), new UIPropertyMetadata(Rect.Empty, BrowserBoundsPropertyChanged));
		/// <summary>
		/// The selection region, in units scaled by WebZone.DpiFactor relative to BrowserBounds; it
		/// is mirrored into the cover window when one exists.
		/// </summary>
		public static readonly DependencyProperty VisibleRectangleProperty = DependencyProperty.Register("VisibleRectangle", typeof(Rect), typeof(WebBrowserDialog), new UIPropertyMetadata(new Rect(0, 0, 800, 600), VisibleRectanglePropertyChanged));

		/// <summary>
		/// Width reserved for the vertical scroll bar; GetScrollBarSize also uses it as the height
		/// of a horizontal one.
		/// </summary>
		private const double ScrollBarSize = 17;

		/// <summary>
		/// Set around property writes the dialog makes itself, so the Source and BrowserBounds
		/// callbacks skip navigating, scrolling and resizing; the VisibleRectangle callback does
		/// not check it.
		/// </summary>
		private bool _IgnoreUpdate;
		private Size _DocumentDesiredSize;

		/// <summary>
		/// Created once, on the first navigation, unless HideSelectionWindow is true.
		/// </summary>
		private WebCoverWindow _Cover;

		private readonly ValueReferenceConverter _SourceConverter;
		/// <summary>
		/// Calling FindFile on this chain is how a Source with a data item leads to navigation,
		/// through its FileLocationChanged event.
		/// </summary>
		private readonly DataReferenceChain _DataReferenceResolver;

		private HTMLDocumentEvents2_Event _DocumentEvents;
		#endregion

		#region properties
		public IDataReference Source
		{
			get { return (IDataReference)GetValue(SourceProperty); }
			set { SetValue(SourceProperty, value); }
		}

		public Rect BrowserBounds
		{
			get { return (Rect)GetValue(BrowserBoundsProperty); }
			set { SetValue(BrowserBoundsProperty, value); }
		}

		public Rect VisibleRectangle
		{
			get { return (Rect)GetValue(VisibleRectangleProperty); }
			set { SetValue(VisibleRectangleProperty, value); }
		}

		/// <summary>
		/// Read only when the first navigation would create the cover, so changing it later does
		/// not affect a cover that already exists.
		/// </summary>
		public bool HideSelectionWindow
		{
			get;
			set;
		}

		public Visibility FileButtonVisibility
		{
			get { return _FileButton.Visibility; }
			set
			{
				_FileButton.Visibility = value;
				if (value == Visibility.Collapsed)
				{
					// Making the button visible again does not restore the previous format.
					_SourceTextBox.ContentStringFormat = "web";
				}
			}
		}

		public IDataSourceProvider DataProvider
		{
			get { return _SourceConverter.Provider; }
			set
			{
				// Converter and resolver share one provider and are kept in step.
				_SourceConverter.Provider = value;
				_DataReferenceResolver.DataSourceProvider = value;
			}
		}
		#endregion

		#region cstor
		public WebBrowserDialog()
		{
			_SourceConverter = new ValueReferenceConverter();
			// Registered before InitializeComponent so that XAML resource lookups by this key can
			// find it during loading.
			Resources.Add("ValueReferenceConverter", _SourceConverter);

			InitializeComponent();

			// Runs BrowserBoundsPropertyChanged, which sizes the window for an 800x600 viewport;
			// no document exists yet, so nothing is scrolled.
			BrowserBounds = new Rect(0, 0, 800, 600);

			// The cast selects the constructor overload that takes a filter delegate.
			_DataReferenceResolver = new DataReferenceChain((Func<IDataItem, bool>)null);
			_DataReferenceResolver.FileLocationChanged += DataReferenceResolver_FileLocationChanged;

			// Availability is read from the browser; Browser_Navigated calls
			// InvalidateRequerySuggested so the back and forward buttons refresh after each page
			// load.
			CommandBindings.Add(new CommandBinding(NavigationCommands.BrowseBack, ExecuteBrowseBack, CanExecuteBrowseBack));
			CommandBindings.Add(new CommandBinding(NavigationCommands.BrowseForward, ExecuteBrowseForward, CanExecuteBrowseForward));
		}

		private void ExecuteBrowseBack(object sender, ExecutedRoutedEventArgs e)
		{
			_Browser.GoBack();
		}

		private void CanExecuteBrowseBack(object sender, CanExecuteRoutedEventArgs e)
		{
			e.CanExecute = _Browser.CanGoBack;
		}

		private void ExecuteBrowseForward(object sender, ExecutedRoutedEventArgs e)
		{
			_Browser.GoForward();
		}

		private void CanExecuteBrowseForward(object sender, CanExecuteRoutedEventArgs e)
		{
			e.CanExecute = _Browser.CanGoForward;
		}
		#endregion

		#region DataReferenceResolverChanged
		void DataReferenceResolver_FileLocationChanged(object sender, EventArgs e)
		{
			ChangeMedia(_DataReferenceResolver.FileLocation);
		}
		#endregion

		#region ChangeMedia
		/// <summary>
		/// A null or relative URI navigates to null and clears the page. An ObjectDisposedException
		/// from a browser that is already disposed is ignored.
		/// </summary>
		private void ChangeMedia(Uri location)
		{
			try
			{
				if (location != null && location.IsAbsoluteUri)
				{
					_Browser.Navigate(location);
				}
				else
				{
					_Browser.Navigate((Uri)null);
				}
			}
			catch(ObjectDisposedException) {}
		}
		#endregion

		#region (DependencyProperties)Changed
		/// <summary>
		/// Only a ValueReference whose data item is non-null leads to navigation; any other
		/// IDataReference, a null value or a missing item clears the browser.
		/// </summary>
		private static void SourcePropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			var webDialog = d as WebBrowserDialog;

			if (webDialog != null && !webDialog._IgnoreUpdate)
			{
				var webDataReference = e.NewValue as ValueReference;

				if (webDataReference != null)
				{
					var resource = webDataReference.GetDataItem();

					if (resource != null)
					{
						webDialog._DataReferenceResolver.FindFile(resource);
					}
					else
					{
						webDialog.ChangeMedia(null);
					}
				}
				else
				{
					webDialog.ChangeMedia(null);
				}
			}
		}

		/// <summary>
		/// Example, with every frame edge at 8 and zero grid margins: an 800x600 viewport gives
		/// Width 8+8+800+17 = 833 and Height 8+8+600+66 = 682, where 66 is the fixed caption,
		/// switcher, inner margin and button panel heights.
		/// </summary>
		private static void BrowserBoundsPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			var webDialog = d as WebBrowserDialog;
			if (!webDialog._IgnoreUpdate)
			{
				var visibleRectangle = (Rect)e.NewValue;

				var document = webDialog._Browser.Document as IHTMLDocument2;

				if (document != null)
				{
					webDialog.SetScrollPosition(document, visibleRectangle.TopLeft);
				}

				var thickness = WindowHelper.GetWindowFrameThickness(webDialog);

				webDialog.Width = thickness.Left + thickness.Right + visibleRectangle.Width + webDialog._Grid.Margin.Left + webDialog._Grid.Margin.Right + ScrollBarSize;
				webDialog.Height = thickness.Top + thickness.Bottom + visibleRectangle.Height 
					+ 14 /*caption height*/ 
					+ 21 /*switcher height*/ 
					+ webDialog._Grid.Margin.Top + webDialog._Grid.Margin.Bottom + 8 /*inner margin*/ + 23 /*button panel height*/;
			}
		}

		/// <summary>
		/// Coordinates are truncated to whole numbers before they reach the cover.
		/// </summary>
		private static void VisibleRectanglePropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			var webDialog = d as WebBrowserDialog;
			var visibleRectangle = (Rect)e.NewValue;

			if (webDialog != null && webDialog._Cover != null)
			{
				webDialog._Cover.VisibleRectangle = new Rect((int)visibleRectangle.X, (int)visibleRectangle.Y, (int)visibleRectangle.Width, (int)visibleRectangle.Height);
			}
		}
		#endregion

		#region EventHandlers
		private void Button_Click(object sender, RoutedEventArgs e)
		{
			DialogResult = true;
		}

		private void Window_Loaded(object sender, RoutedEventArgs e)
		{
			WindowHelper.RemoveMinMax(this);
		}

		protected override void OnClosing(System.ComponentModel.CancelEventArgs e)
		{
			// The scroll offset is read before any property change can move it.
			base.OnClosing(e);

			var document = _Browser.Document as IHTMLDocument2;

			Point scrollPosition = new Point();
			if (document != null)
			{
				scrollPosition = GetScrollPosition(document);
			}

			var scrollBar = GetScrollBarSize();
			// The flag keeps the callback from scrolling the document and resizing the window
			// while it closes.
			_IgnoreUpdate = true;
			BrowserBounds = new Rect(scrollPosition, new Size(_Browser.RenderSize.Width - scrollBar.Width, _Browser.RenderSize.Height - scrollBar.Height));
			_IgnoreUpdate = false;

			// Clips the cover's selection to the scaled viewport. Example: DpiFactor 1.25, width
			// 783 and cover X 1000 give x = min(978.75, 1000) = 978.75 and width = min(w, 0) = 0.
			if (_Cover != null)
			{
				//limit width and height
				double x = Math.Min(BrowserBounds.Width * WebZone.DpiFactor, _Cover.VisibleRectangle.X);
				double width = Math.Min(_Cover.VisibleRectangle.Width, BrowserBounds.Width * WebZone.DpiFactor - x);
				double y = Math.Min(BrowserBounds.Height * WebZone.DpiFactor, _Cover.VisibleRectangle.Y);
				double height = Math.Min(_Cover.VisibleRectangle.Height, BrowserBounds.Height * WebZone.DpiFactor - y);
				VisibleRectangle = new Rect(x, y, width, height);
			}
			else
			{
				// Without a cover, the whole viewport, scaled, becomes the selection.
				VisibleRectangle = new Rect(BrowserBounds.X * WebZone.DpiFactor, BrowserBounds.Y * WebZone.DpiFactor, BrowserBounds.Width * WebZone.DpiFactor, BrowserBounds.Height * WebZone.DpiFactor);
			}
		}

		private void Browser_Navigated(object sender, NavigationEventArgs e)
		{
			// Writing Source under the flag keeps SourcePropertyChanged from navigating again and
			// looping.
			_IgnoreUpdate = true;
			UpdateSource(e.Uri);
			_IgnoreUpdate = false;

			if (_Cover == null && !HideSelectionWindow)
			{
				_Cover = new WebCoverWindow { Owner = this };
				_Cover.VisibleRectangle = new Rect(VisibleRectangle.Left, VisibleRectangle.Top, VisibleRectangle.Width, VisibleRectangle.Height);
				_Cover.Show();
				UpdateCoverLocation();

			}

			// The cover must exist before ResizePopup so the clamp reads its rectangle and resizes
			// it.
			UpdateDocument(_Browser.Document);

			ResizePopup();
			CommandManager.InvalidateRequerySuggested();
		}

		/// <summary>
		/// A file URI equal to the Uri value of the current data item leaves Source unchanged.
		/// Other file URIs go through the local file data source by local path, and web URIs go
		/// through the internet data source by absolute URI, with no equality check.
		/// </summary>
		private void UpdateSource(Uri newPath)
		{
			if (newPath == null)
			{
				Source = null;
				return;
			}

			if (newPath.IsFile)
			{
				if (Source != null)
				{
					var oldItem = Source.GetDataItem();
					if (oldItem != null && oldItem.Value != null)
					{
						var oldPath = oldItem.Value as Uri;

						if (oldPath != null && oldPath == newPath)
						{
							return;
						}
					}
				}
				var pointer = FileSystemDataSource.Local.ResolvePointer(newPath.LocalPath);
				Source = new ValueReference(FileSystemDataSource.Local, pointer);
			}
			else
			{
				var pointer = InternetDataSource.DataSource.ResolvePointer(newPath.AbsoluteUri);
				Source = new ValueReference(InternetDataSource.DataSource, pointer);
			} 
		}

		protected override void OnLocationChanged(EventArgs e)
		{
			base.OnLocationChanged(e);
			// Keeps the cover over the browser when the dialog moves.
			UpdateCoverLocation();
		}

		private void UpdateCoverLocation()
		{
			if (_Cover != null)
			{
				// Example: browser origin on screen (200, 150) with DpiFactor 1.25 gives Left
				// 195.5/1.25 = 156.4 and Top 145.5/1.25 = 116.4.
				var location = _Browser.PointToScreen(new Point(0, 0));
				_Cover.Left = (location.X - 4.5) / WebZone.DpiFactor;
				_Cover.Top = (location.Y - 4.5) / WebZone.DpiFactor;
			}
		}

		/// <summary>
		/// Returns position of the scrollbars without dpi factor. Because of scrollbars 
		/// are not showing when a page does not need scrolling and there is no way to get width of the scrollbars we are 
		/// forced to check that the root div elem of the webpage does not have scrollbar i.e. we see all the area of the webpage
		/// </summary>
		/// <param name="htmlDoc"></param>
		/// <returns></returns>
		private Point GetScrollPosition(IHTMLDocument2 htmlDoc)
		{
			// Offsets are divided by DpiFactor and rounded; for example scrollTop 250 at DpiFactor
			// 1.25 gives 200.
			if (htmlDoc.body == null)
			{
				return new Point();
			}

			var rootParent = GetRootParent(htmlDoc.body as IHTMLElement2);

			int left = (int)Math.Round(rootParent.scrollLeft / WebZone.DpiFactor);
			int top = (int)Math.Round(rootParent.scrollTop / WebZone.DpiFactor);

			if (rootParent == null)
			{
				return new Point();
			}

			return new Point(left, top);
		}

		/// <summary>
		/// Returns raw offsets with no scaling.
		/// </summary>
		private Point GetScrollPosition(IHTMLElement2 element)
		{
			if (element != null)
			{
				return new Point(element.scrollLeft, element.scrollTop);
			}

			return new Point();
		}

		/// <summary>
		/// Inverse of GetScrollPosition: a position of 200 at DpiFactor 1.25 scrolls to 250. It
		/// does nothing when the body or root parent is missing.
		/// </summary>
		private void SetScrollPosition(IHTMLDocument2 htmlDoc, Point position)
		{
			if (htmlDoc.body == null)
			{
				return;
			}

			var rootParent = GetRootParent(htmlDoc.body as IHTMLElement2);
			if (rootParent == null)
			{
				return;
			}

			int left = (int)Math.Round(position.X * WebZone.DpiFactor);
			int top = (int)Math.Round(position.Y * WebZone.DpiFactor);

			rootParent.scrollLeft = left;
			rootParent.scrollTop = top;
		}

		/// <summary>
		/// Gets a root parent of the element. Root parent is defined as an element that does not have positive non-zero client sizes.
		/// </summary>
		/// <param name="element"></param>
		/// <returns></returns>
		private IHTMLElement2 GetRootParent(IHTMLElement2 element)
		{
			var htmlElement = element as IHTMLElement;

			if (htmlElement == null)
			{
				return element;
			}

			var htmlParent = htmlElement.parentElement as IHTMLElement2;

			if (htmlParent != null && htmlParent.clientHeight != 0 && htmlParent.clientWidth != 0)
			{
				return GetRootParent(htmlParent);
			}
			else
			{
				return element;
			}
		}

		/// <summary>
		/// Returns the body's full scroll extent, or Size.Empty when there is no body.
		/// </summary>
		private Size GetDesiredSize(IHTMLDocument2 htmlDoc)
		{
			var bodyElement = htmlDoc.body as IHTMLElement2;
			if (bodyElement != null)
			{
				return new Size { Width = bodyElement.scrollWidth, Height = bodyElement.scrollHeight };
			}

			return Size.Empty;
		}

		/// <summary>
		/// Gets whether scroll bar are hiding. 
		/// </summary>
		/// <returns></returns>
		private Size GetScrollBarSize()
		{
			double width = _Browser.RenderSize.Width - _DocumentDesiredSize.Width;

			return new Size(ScrollBarSize, width < ScrollBarSize ? ScrollBarSize : 0);
		}

		/// <summary>
		/// Clamps the selection inside the browser area less the vertical scroll bar, scaled by
		/// DpiFactor. Example: maxX 783 at 1.25 limits X to 978.75, so X 900 with width 200 becomes
		/// width 78.75, and an X beyond the limit becomes 978.75 with width 0.
		/// </summary>
		private void ResizePopup()
		{
			var scrollBar = GetScrollBarSize();

			double maxX = Math.Max(0, _Browser.RenderSize.Width - scrollBar.Width);
			// The height limit uses the full render height, with no horizontal scroll bar
			// deducted.
			double maxY = Math.Max(0, _Browser.RenderSize.Height);

			var newRect = new Rect();

			if (_Cover != null)
			{
				//Update from cover window
				VisibleRectangle = _Cover.VisibleRectangle;
			}

			if (VisibleRectangle.X > maxX * WebZone.DpiFactor)
			{
				newRect.X = maxX * WebZone.DpiFactor;
				newRect.Width = 0;
			}
			else
			{
				newRect.X = VisibleRectangle.X;
				if (VisibleRectangle.Right > maxX * WebZone.DpiFactor)
				{
					newRect.Width = maxX * WebZone.DpiFactor - newRect.X;
				}
				else
				{
					newRect.Width = VisibleRectangle.Width;
				}
			}

			if (VisibleRectangle.Y > maxY * WebZone.DpiFactor)
			{
				newRect.Y = maxY * WebZone.DpiFactor;
				newRect.Height = 0;
			}
			else
			{
				newRect.Y = VisibleRectangle.Y;
				if (VisibleRectangle.Bottom > maxY * WebZone.DpiFactor)
				{
					newRect.Height = maxY * WebZone.DpiFactor - newRect.Y;
				}
				else
				{
					newRect.Height = VisibleRectangle.Height;
				}
			}

			// This assignment already pushes a truncated copy to the cover through the callback;
			// the cover then receives the unrounded rectangle directly below.
			VisibleRectangle = newRect;

			if (_Cover != null)
			{
				// The cover is sized in unscaled units, 9 larger than the area in each direction.
				_Cover.Width = maxX + 9;
				_Cover.Height = maxY + 9;
				_Cover.VisibleRectangle = newRect;
			}
		}

		private void _SourceTextBox_KeyDown(object sender, KeyEventArgs e)
		{
			var control = sender as Control;

			if (control == null)
			{
				return;
			}

			// Enter moves keyboard focus upward out of the control.
			if (e.Key == Key.Return)
			{
				control.MoveFocus(new TraversalRequest (FocusNavigationDirection.Up));
			}
		}

		protected override Size ArrangeOverride(Size arrangeBounds)
		{
			// Re-clamping on every arrange pass keeps the selection inside the browser when the
			// window is resized.
			var result = base.ArrangeOverride(arrangeBounds);
			ResizePopup();
			return result;
		}

		private void Editor_Loaded(object sender, RoutedEventArgs e)
		{
			var control = sender as Control;

			if (control != null)
			{
				control.Focus();
			}
		}
		#endregion
	}
}
