// Stand-in for the layout engine's web renderers (Daltemex.Presentation.Zones.Resources.Web): the browser a web zone
// shows its page in. The engine hosts Internet Explorer, Edge or Chromium; these are outside programs, so every renderer
// is WPF's own WebBrowser control here, driven through the controller the designer's dialogs use.
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace Daltemex.Presentation.Zones.Resources.Web
{
    /// <summary>What a designer does with a web zone's browser.</summary>
    public interface IBrowserController
    {
        event EventHandler Navigated;

        Uri CurrentPage { get; }

        bool CanGoBack { get; }

        bool CanGoForward { get; }

        /// <summary>The page's scroll position in pixels.</summary>
        Point ScrollPosition { get; set; }

        void Navigate(Uri location);

        void GoBack();

        void GoForward();

        void Stop();

        void Close();

        void UpdateScrollbarVisibility(bool hidden);
    }

    public class WebRendererFactory
    {
        public Brush BackgroundColor { get; set; }

        /// <summary>True for the renderers drawn by WPF itself (whose page area the designer can select).</summary>
        public static bool IsWpfRenderer(WebRendererType renderer)
        {
            switch (renderer)
            {
                case WebRendererType.WPF:
                case WebRendererType.WpfDevIE:
                case WebRendererType.WpfNewEdge:
                case WebRendererType.WpfOldIE:
                    return true;
                default:
                    return false;
            }
        }

        /// <summary>A browser for the renderer: its controller and the element that shows it.</summary>
        public void BuildBrowser(WebRendererType renderer, ref IBrowserController controller, ref UIElement visual, Brush background)
        {
            var browser = new WebBrowserController(background);
            controller = browser;
            visual = browser.Host;
        }

        sealed class WebBrowserController : IBrowserController
        {
            readonly WebBrowser _Browser = new WebBrowser();
            readonly Border _Host;
            Point _Scroll;
            bool _ScrollbarsHidden;

            public WebBrowserController(Brush background)
            {
                _Host = new Border { Background = background, Child = _Browser };
                _Browser.LoadCompleted += (sender, e) => ApplyScrollbars();
                _Browser.Navigated += (sender, e) =>
                {
                    var handler = Navigated;
                    if (handler != null)
                        handler(this, EventArgs.Empty);
                };
            }

            public UIElement Host
            {
                get { return _Host; }
            }

            public event EventHandler Navigated;

            public Uri CurrentPage
            {
                get { return _Browser.Source; }
            }

            public bool CanGoBack
            {
                get { return _Browser.CanGoBack; }
            }

            public bool CanGoForward
            {
                get { return _Browser.CanGoForward; }
            }

            public Point ScrollPosition
            {
                get { return _Scroll; }
                set
                {
                    _Scroll = value;
                    if (_Browser.Document != null)
                        _Browser.InvokeScript("scrollTo", (int)value.X, (int)value.Y);
                }
            }

            public void Navigate(Uri location)
            {
                if (location == null)
                    _Browser.NavigateToString("<html></html>");
                else
                    _Browser.Navigate(location);
            }

            public void GoBack()
            {
                if (_Browser.CanGoBack)
                    _Browser.GoBack();
            }

            public void GoForward()
            {
                if (_Browser.CanGoForward)
                    _Browser.GoForward();
            }

            public void Stop()
            {
                if (_Browser.Document != null)
                    _Browser.InvokeScript("eval", "document.execCommand('Stop')");
            }

            public void Close()
            {
                _Browser.Dispose();
            }

            /// <summary>Hides (or shows again) the page's scroll bars, now and on the pages loaded after.</summary>
            public void UpdateScrollbarVisibility(bool hidden)
            {
                _ScrollbarsHidden = hidden;
                ApplyScrollbars();
            }

            void ApplyScrollbars()
            {
                if (_Browser.Document != null)
                    _Browser.InvokeScript("eval", "if (document.body) document.body.style.overflow = '" + (_ScrollbarsHidden ? "hidden" : "auto") + "';");
            }
        }
    }
}
