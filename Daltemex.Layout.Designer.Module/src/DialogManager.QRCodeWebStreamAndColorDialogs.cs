/*
 * Opens the designer's modal pickers for QR code, web, stream, text, data format, color, brush,
 * image and PDF settings, then hands the user's choice back to the caller or onto the selected
 * zones. Each zone-editing method fills a dialog from the zones' current values and shows it
 * through ShowDialog. Only when the result is true does it apply changes, between
 * _Manager.BeginUpdate and EndUpdate, and every write goes through a TrySetProperty overload that
 * first asks _Manager.CanSetProperty. The Select methods instead return true with the picked
 * value, or false with a fallback value. The web selector and web zone dialogs share
 * ExecuteWebSelectFile as their SelectFile command handler, which puts the file picked by
 * SelectFile back into the dialog that raised the command.
 */
#region Using Directives

using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Collections.Generic;
using Daltemex.Controls;
using Daltemex.Controls.Dialogs;
using Daltemex.Data;
using Daltemex.Presentation.Controls;
using Daltemex.Presentation.Controls.Dialogs;
using Daltemex.Presentation.Data;
using Daltemex.Presentation.Design.Dialogs;
using Daltemex.Presentation.Markup;
using Daltemex.Presentation.Streaming;
using Daltemex.Presentation.Zones;
using Daltemex.Presentation.Zones.Resources;
using Daltemex.Presentation.Zones.Resources.Web;
using Daltemex.Presentation.Design.Controls;

#endregion NameSpaces

namespace Daltemex.Presentation.Design {
    internal sealed partial class DialogManager : Daltemex.Presentation.Controls.DialogManager, ILayoutDialogManager {
        /// <summary>
        /// Shows one browser dialog for all given QR code zones and, on acceptance, writes the
        /// chosen selection's Name onto every zone. With one zone the dialog starts from that
        /// zone's source and browser bounds. With two or more it starts from a fixed rectangle, and
        /// from a source only if all zones share the same reference. With no zones the source stays
        /// null and both rectangles stay Rect.Empty.
        /// </summary>
        public void ShowQRCodeDialog(IEnumerable<QRCodeZone> zones)
        {
            WebBrowserDialog webBrowserDlg = new WebBrowserDialog();
            // This dialog gets no SelectFile command binding, so the file button is collapsed and
            // the selection window is hidden.
            webBrowserDlg.HideSelectionWindow = true;
            webBrowserDlg.FileButtonVisibility = Visibility.Collapsed;
            webBrowserDlg.DataProvider = this._Manager.DataProvider;
            
            IDataReference commonSource = null;
            Rect commonVisibleRectangle = Rect.Empty;

            Rect commonBrowserBounds = Rect.Empty;
            // Despite its name, this flag turns true once the first zone has been processed, so
            // the else branch handles the second and later zones.
            bool mixedBrowsers = false;
            foreach (QRCodeZone zone in zones)
            {
                StaticMediaSelector selector = null;

                // Builds a new provider for each zone from CurrentConnection.LocalServer and uses
                // it to turn the zone's Source into a data reference.
                var dataSourceProvider = new DataSourceProvider(this.CurrentConnection.LocalServer);
                var dataReference= dataSourceProvider.ResolveReference(zone.Source);

                // An unresolved source falls back to an internet reference with a fresh pointer.
                // Each fallback is a new object, so two fallback zones never compare equal below.
                if(dataReference == null)
                {
                    var internetDataSource = InternetDataSource.DataSource;
                    var internetPointer = new InternetDataSource.InternetPointer();
                    dataReference = new ValueReference(internetDataSource, internetPointer);
                }
                selector = new StaticMediaSelector(dataReference);
                var wtzBrowserBounds = new Rect(zone.BrowserLeft, zone.BrowserTop, zone.BrowserWidth, zone.BrowserHeight);

                if(mixedBrowsers == false)
                {
                    commonSource = selector.DataReference;
                    commonBrowserBounds= wtzBrowserBounds;
                    mixedBrowsers = true;

                }
                else
                {
                    // Compares interface references, so two separate reference objects count as
                    // different sources even if they point to the same place.
                    if(selector.DataReference != commonSource)
                    {
                        commonSource = null;
                    }
                    // Once a second zone is seen, the zones' own bounds are ignored and both
                    // rectangles become a fixed 800 by 600 rectangle at the origin.
                    commonVisibleRectangle = new System.Windows.Rect(0, 0, 800, 600);
                    commonBrowserBounds = new System.Windows.Rect(0, 0, 800, 600);
                }
            }
            webBrowserDlg.Source = commonSource;
            webBrowserDlg.VisibleRectangle = commonVisibleRectangle;
            webBrowserDlg.BrowserBounds = commonBrowserBounds;
            bool? dialogResult = this.ShowDialog(webBrowserDlg);
            // A cancel, or an accept with no source chosen, leaves every zone unchanged.
            if (dialogResult != null && dialogResult == true && webBrowserDlg.Source != null)
            {
                StaticMediaSelector selector = new StaticMediaSelector(webBrowserDlg.Source);
                this._Manager.BeginUpdate();
                foreach (QRCodeZone zone in zones)
                {
                    // Writes the selection's Name string, not the selector object, to each zone's
                    // SourceProperty.
                    this.TrySetProperty(zone, Daltemex.Presentation.Zones.QRCodeZone.SourceProperty, selector.Selection.Name);
                }
                this._Manager.EndUpdate();
            }
        }
        /// <summary>
        /// Silently skips any property the manager reports as not settable, so a locked zone never
        /// throws here.
        /// </summary>
        private void TrySetProperty(QRCodeZone zone, DependencyProperty property, object value)
        {
            if (this._Manager.CanSetProperty(zone, property))
            {
                this._Manager.SetProperty(zone, property, value);
            }
        }
        /// <summary>
        /// Shows the data format editor owned by the main window, filled with the current
        /// descriptor and a sample value taken from the selected zone. It returns true with the new
        /// descriptor only when the view closes with true. Otherwise it returns false and
        /// selectedValue stays null.
        /// </summary>
        private bool SelectDataFormatDescriptor(object currentValue, out object selectedValue)
        {
            bool answer = false;
            selectedValue = null;
            var view = new DataFormatView();
            view.Owner = Application.Current.MainWindow;
            // Must run before the view model is built, because the model receives
            // CustomFormatsUsed and would otherwise get null. Once created, the same dictionary is
            // passed on every later call.
            this.EnsureSetupCustomFormatsUsed();
            var sampleSourceValue = EstablishSampleValue();
            var dataContext = new DataFormatViewModel(this.CustomFormatsUsed);
            // Both locales default to the current UI culture name, for example "en-US".
            dataContext.DefaultSourceLocaleName = System.Globalization.CultureInfo.CurrentUICulture.Name;
            dataContext.DefaultDisplayLocaleName = System.Globalization.CultureInfo.CurrentUICulture.Name;
            dataContext.View = view;
            view.DataContext = dataContext;
            dataContext.SampleSourceValue = sampleSourceValue;
            // The as-cast yields null when the current value is not a FormatDescriptor, so the
            // editor starts without an existing format.
            dataContext.ExistingFormatDescriptor = currentValue as FormatDescriptor;
            var result = view.ShowDialog();
            if (result.HasValue && result.Value == true)
            {
                selectedValue = dataContext.CurrentFormatDescriptorModel.GetFormatDescriptor();
                answer = true;
            }
            // The view model is closed on both the accept and the cancel path.
            dataContext.Close();

            return answer;
        }

        /// <summary>
        /// Takes a sample only from the first selected zone, and only if it is a TextZone with a
        /// source and a selection. Rich FlowDocument content returns null. Blank text, or any value
        /// that is not a string, returns SampleValueForDataFormat. For example, a selection value
        /// of 42 fails the string cast and gets the default sample. Any other case returns the
        /// selected text.
        /// </summary>
        string EstablishSampleValue()
        {
            string result = null;

            var zone = this.SelectedZones.FirstOrDefault() as TextZone;
            if (zone != null && zone.Source != null && zone.Source.Selection != null)
            {
                var selectedFlowDocument = zone.Source.Selection.Value as FlowDocument;
                if (selectedFlowDocument != null)
                {
                    return result;
                }
                var selected = zone.Source.Selection.Value as string;
                if (string.IsNullOrWhiteSpace(selected))
                {
                    result = SampleValueForDataFormat;
                }
                else
                {
                    result = selected;
                }
            }

            return result;
        }

        /// <summary>
        /// Walks the document forward one context position at a time and returns the first text run
        /// that is not blank. Runs holding only whitespace are skipped. GetNextContextPosition
        /// returns null past the end, which ends the loop, so a document with no text gives null.
        /// </summary>
        string GetTheTextOfTheFirstRun(FlowDocument functionInput)
        {
            string result = null;
            var paragraphNavigator = functionInput.ContentStart;
            while(paragraphNavigator != null)
            {
                if(paragraphNavigator.GetPointerContext(LogicalDirection.Forward) == TextPointerContext.Text)
                {
                    var t = paragraphNavigator.GetTextInRun(LogicalDirection.Forward);
                    if (string.IsNullOrWhiteSpace(t) == false)
                    {
                        result = t;
                        break;
                    }
                }
                paragraphNavigator = paragraphNavigator.GetNextContextPosition(LogicalDirection.Forward);
            }
            return result;
        }
        /// <summary>
        /// Lazily creates the custom format dictionary once, with an empty list for each of the
        /// five kinds. Later calls keep whatever the lists hold.
        /// </summary>
        private void EnsureSetupCustomFormatsUsed()
        {
            if(this.CustomFormatsUsed == null)
            {
                CustomFormatsUsed = new Dictionary<DataFormatDescriptorKind, IList<string>>();
                CustomFormatsUsed.Add(DataFormatDescriptorKind.Culture, new List<string>());
                CustomFormatsUsed.Add(DataFormatDescriptorKind.Date, new List<string>());
                CustomFormatsUsed.Add(DataFormatDescriptorKind.Number, new List<string>());
                CustomFormatsUsed.Add(DataFormatDescriptorKind.RoundingNumeric, new List<string>());
                CustomFormatsUsed.Add(DataFormatDescriptorKind.Time, new List<string>());
            }
        }
        /// <summary>
        /// On cancel, newText is set back to currentText so the caller always gets a usable string.
        /// </summary>
        public bool SelectTextDialog(string currentText, out string newText) {
            var textDialog = new Presentation.Design.Controls.TextEditorDialog();
            textDialog.Content = currentText;

            bool? result = this.ShowDialog(textDialog);
            if (result != null && result == true) {
                newText = textDialog.Content;
                return true;
            }
            newText = currentText;
            return false;
        }

        /// <summary>
        /// Opens the browser dialog with file selection enabled and filled with the current
        /// selector's reference, if any. On acceptance it wraps whatever source the dialog holds in
        /// a new StaticMediaSelector.
        /// </summary>
        private bool SelectWebSelector(IMediaSelector currentSelector, out IMediaSelector newSelector) {
            WebBrowserDialog webBrowserDlg = new WebBrowserDialog();
            webBrowserDlg.CommandBindings.Add(new CommandBinding(DialogCommands.SelectFile, ExecuteWebSelectFile));
            webBrowserDlg.DataProvider = this._Manager.DataProvider;
            if (currentSelector != null) {
                webBrowserDlg.Source = currentSelector.DataReference;
            }
            bool? dialogResult = this.ShowDialog(webBrowserDlg);
            if (dialogResult != null && dialogResult == true) {
                newSelector = new StaticMediaSelector(webBrowserDlg.Source);
                return true;
            }
            newSelector = null;
            return false;
        }

        /// <summary>
        /// Edits only when exactly one web zone is passed; zero or several zones return without
        /// showing anything. The sequence is enumerated again by First, so it must give the same
        /// items on each pass.
        /// </summary>
        public void ShowWebDialog(IEnumerable<WebZone> zones)
        {
            int numZones = zones.Count();
            if (numZones > 1 || numZones == 0)
            {
                return;
            }
            WebBrowserDialog webBrowserDlg = new WebBrowserDialog();
            webBrowserDlg.DataProvider = _Manager.DataProvider;
            WebZone WTZ = zones.First();
            IMediaSelector selector = WTZ.Source;
            IDataReference commonSource = null;
            if (selector != null)
            {
                commonSource = selector.DataReference;
            }
            // The viewport is passed to the dialog unscaled, and it is written back unscaled
            // below.
            Rect commonVisibleRectangle = new Rect(WTZ.ViewportLeft, WTZ.ViewportTop, WTZ.ViewportWidth, WTZ.ViewportHeight);
            Rect commonBrowserBounds;
            WebRendererType renderer = WTZ.WebRenderer;
            bool isWpf = WebRendererFactory.IsWpfRenderer(renderer);
            if (isWpf)
            {
                commonBrowserBounds = new Rect(
                    WTZ.BrowserLeft/WebZone.DpiFactor, 
                    WTZ.BrowserTop/WebZone.DpiFactor,
                    WTZ.BrowserWidth/WebZone.DpiFactor, 
                    WTZ.BrowserHeight/WebZone.DpiFactor);
            }
            else
            {
                commonBrowserBounds = new Rect(0, 0, 800, 600);
            }
            webBrowserDlg.Source = commonSource;
            webBrowserDlg.VisibleRectangle = commonVisibleRectangle;
            webBrowserDlg.BrowserBounds = commonBrowserBounds;
            webBrowserDlg.HideSelectionWindow = !isWpf;
            webBrowserDlg.CommandBindings.Add(new CommandBinding(DialogCommands.SelectFile, ExecuteWebSelectFile));
            bool? dialogResult = this.ShowDialog(webBrowserDlg);
            if (dialogResult != null && dialogResult == true && webBrowserDlg.Source != null)
            {
                StaticMediaSelector newSelector = new StaticMediaSelector(webBrowserDlg.Source);
                _Manager.BeginUpdate();
                TrySetProperty(WTZ, WebZone.SourceProperty, newSelector);
                // For renderers other than WPF only the source is saved, so the zone keeps its
                // viewport and bounds.
                if (isWpf == true)
                {
                    // The int casts truncate toward zero, so 12.7 is stored as 12.
                    TrySetProperty(WTZ, WebZone.ViewportLeftProperty, (int)webBrowserDlg.VisibleRectangle.Left);
                    TrySetProperty(WTZ, WebZone.ViewportTopProperty, (int)webBrowserDlg.VisibleRectangle.Top);
                    TrySetProperty(WTZ, WebZone.ViewportWidthProperty, (int)webBrowserDlg.VisibleRectangle.Width);
                    TrySetProperty(WTZ, WebZone.ViewportHeightProperty, (int)webBrowserDlg.VisibleRectangle.Height);

                    TrySetProperty(WTZ, WebZone.BrowserLeftProperty, (int)(webBrowserDlg.BrowserBounds.Left * WebZone.DpiFactor));
                    TrySetProperty(WTZ, WebZone.BrowserTopProperty, (int)(webBrowserDlg.BrowserBounds.Top * WebZone.DpiFactor));
                    TrySetProperty(WTZ, WebZone.BrowserWidthProperty, (int)(webBrowserDlg.BrowserBounds.Width * WebZone.DpiFactor));
                    TrySetProperty(WTZ, WebZone.BrowserHeightProperty, (int)(webBrowserDlg.BrowserBounds.Height * WebZone.DpiFactor));
                }
                this._Manager.EndUpdate();
            }
        }

       
        #region ILayoutDialogManager Members

        /// <summary>
        /// Edits a modern web zone using the values from ComputeWebDialogParams. That helper
        /// reports mixed sources whenever the count is not exactly one, so the method returns early
        /// and the loop below runs for a single zone only.
        /// </summary>
        public void ShowWebDialog(IEnumerable<WebZoneModern> zones) {
            IDataReference commonSource = null;
            Rect commonVisibleRectangle, commonBrowserBounds;
            bool mixedSources = false;
            WebRendererType webRenderer;
            ComputeWebDialogParams(zones, out commonSource, out commonVisibleRectangle, out commonBrowserBounds, out mixedSources, out webRenderer);

            if (mixedSources == true)
            {
                return;
            }

            // The dialog is built for the zone's renderer type, which falls back to WebKit if no
            // single zone exists.
            WebBrowserModernDialog webBrowserDlg = new WebBrowserModernDialog(webRenderer);
            webBrowserDlg.DataProvider = _Manager.DataProvider;
            webBrowserDlg.Source = commonSource;
            webBrowserDlg.VisibleRectangle= commonVisibleRectangle;
            webBrowserDlg.BrowserBounds = commonBrowserBounds;

            webBrowserDlg.CommandBindings.Add(new CommandBinding(DialogCommands.SelectFile, ExecuteWebSelectFile));
            bool isWpf = WebRendererFactory.IsWpfRenderer(webRenderer);
            webBrowserDlg.HideSelectionWindow = !isWpf;
            bool? dialogResult = this.ShowDialog(webBrowserDlg);
            if (dialogResult != null && dialogResult == true && webBrowserDlg.Source != null) {
                StaticMediaSelector newSelector = new StaticMediaSelector(webBrowserDlg.Source);
                _Manager.BeginUpdate();
                foreach (WebZoneModern WTZ in zones) {
                    TrySetProperty(WTZ, WebZoneModern.SourceProperty, newSelector);
                    // Each conversion here undoes the one made in ComputeWebDialogParams. Viewport
                    // values were multiplied by DpiFactor when read, so they are divided here. Of
                    // the browser bounds, only Top was divided when read, so only Top is
                    // multiplied here.
                    if (isWpf == true) {
                        TrySetProperty(WTZ, WebZoneModern.BrowserLeftProperty, (int)webBrowserDlg.BrowserBounds.Left);
                        TrySetProperty(WTZ, WebZoneModern.BrowserTopProperty, (int)(webBrowserDlg.BrowserBounds.Top * WebZoneModern.DpiFactor));
                        TrySetProperty(WTZ, WebZoneModern.BrowserWidthProperty, (int)webBrowserDlg.BrowserBounds.Width);
                        TrySetProperty(WTZ, WebZoneModern.BrowserHeightProperty, (int)webBrowserDlg.BrowserBounds.Height);

                        TrySetProperty(WTZ, WebZoneModern.ViewportLeftProperty, (int)(webBrowserDlg.VisibleRectangle.Left/WebZoneModern.DpiFactor));
                        TrySetProperty(WTZ, WebZoneModern.ViewportTopProperty, (int)(webBrowserDlg.VisibleRectangle.Top/WebZoneModern.DpiFactor));
                        TrySetProperty(WTZ, WebZoneModern.ViewportWidthProperty, (int)(webBrowserDlg.VisibleRectangle.Width / WebZoneModern.DpiFactor));
                        TrySetProperty(WTZ, WebZoneModern.ViewportHeightProperty, (int)(webBrowserDlg.VisibleRectangle.Height / WebZoneModern.DpiFactor));
                    }
                }
                _Manager.EndUpdate();
            }

        }

        /// <summary>
        /// Fills the dialog settings from the zone when exactly one zone is given. The
        /// mixedRenderers output is true for any other count, including zero, and then all other
        /// outputs keep their defaults: a null source, empty rectangles and WebKit.
        /// </summary>
        private void ComputeWebDialogParams(IEnumerable<WebZoneModern> zones, out IDataReference source, out Rect viewport, out Rect browserBounds, out bool mixedRenderers, out WebRendererType webRenderer)
        {
            source = null;
            viewport = Rect.Empty;
            browserBounds = Rect.Empty;
            mixedRenderers = false;
            webRenderer = WebRendererType.WebKit;
            // Materialises the sequence once, so the count check and the zone read use the same
            // snapshot.
            var firstZone = zones.ToArray();
            if (firstZone.Length ==1)
            {
                var zone = firstZone[0];
                webRenderer = zone.WebRenderer;
                if(zone.Source != null)
                {
                    source = zone.Source.DataReference;
                }
              

                bool isWpf = WebRendererFactory.IsWpfRenderer(webRenderer);

                // For renderers other than WPF the viewport stays Rect.Empty and the bounds use
                // the fixed 800 by 600 rectangle.
                if(isWpf == false)
                {
                    browserBounds = new Rect(0, 0, 800, 600);
                }
                else
                {
                    viewport = new Rect(zone.ViewportLeft * WebZoneModern.DpiFactor, zone.ViewportTop * WebZoneModern.DpiFactor, zone.ViewportWidth * WebZoneModern.DpiFactor, zone.ViewportHeight * WebZoneModern.DpiFactor);
                    browserBounds = new Rect(zone.BrowserLeft, zone.BrowserTop / WebZoneModern.DpiFactor, zone.BrowserWidth, zone.BrowserHeight);
                }
                mixedRenderers = false;

                return;

            }
            mixedRenderers = true;
        }

        /// <summary>
        /// Opens the streaming dialog for the given media zones, filled with a path only when all
        /// zones share one network stream. The first zone whose selection has a value decides. If
        /// that value is a Uri that is not a file, its reference becomes the candidate; otherwise
        /// the candidate stays null. Any later zone with no selector, or with another reference,
        /// clears the candidate. Zones before that first zone are skipped, even when they have no
        /// selector.
        /// </summary>
        public void ShowStreamDialog(IEnumerable<MediaZone> zones) {
            IDataReference commonSource = null;
            bool firstSourceMatched = false;
            foreach (MediaZone LMZ in zones) {
                IMediaSelector selector = LMZ.Source;
                if (!firstSourceMatched) {
                    if (selector != null && selector.Selection != null && selector.Selection.Value != null) {
                        Uri uri = selector.Selection.Value as Uri;
                        if (uri != null && !uri.IsFile) {
                            commonSource = selector.DataReference;
                        }
                        firstSourceMatched = true;
                    }
                }
                else if (selector == null || selector.DataReference != commonSource) {
                    commonSource = null;
                }
            }
            var streamTypes = new List<StreamMediaPackageType>(StreamingServicesFactory.GetStreamTypes());
            DialogManagerVlcStreaming streamingDlg = new DialogManagerVlcStreaming();
            if (commonSource != null) {
                // The dialog is filled with the reference pointer's path string, not with the
                // reference itself.
                streamingDlg.Source = commonSource.Pointer.Path;
            }
            bool? dialogResult = ShowDialog(streamingDlg);
            if (dialogResult != null && dialogResult == true) {
                StaticMediaSelector newSelector = null;
                // The entered text is turned into an internet pointer. If the dialog returns no
                // source, the update bracket still runs but no zone is changed.
                if (streamingDlg.Source != null) {
                    newSelector = new StaticMediaSelector(new ValueReference(InternetDataSource.DataSource, InternetDataSource.DataSource.ResolvePointer(streamingDlg.Source)));
                }
                _Manager.BeginUpdate();
                foreach (MediaZone LMZ in zones) {
                    if (newSelector != null) {
                        TrySetProperty(LMZ, MediaZone.SourceProperty, newSelector);
                        // The source and the VLC compatibility player type are always set
                        // together, so a zone that gets a stream also switches players.
                        TrySetProperty(LMZ, MediaZone.MediaPlayerTypeProperty, MediaPlayerTypes.VLCCompatibilityMode);
                    }
                }
                _Manager.EndUpdate();
            }
        }

        /// <summary>
        /// Each overload follows the same check-then-set rule. The compiler picks the overload with
        /// the most specific static type, so the MediaZone calls above use the MediaZone overload.
        /// </summary>
        private void TrySetProperty(BaseZone zone, DependencyProperty property, object value) {
            if (_Manager.CanSetProperty(zone, property)) {
                _Manager.SetProperty(zone, property, value);
            }
        }

        private void TrySetProperty(VideoStreamZone zone, DependencyProperty property, object value)
        {
            if (_Manager.CanSetProperty(zone, property))
            {
                _Manager.SetProperty(zone, property, value);
            }
        }

        private void TrySetProperty(MediaZone zone, DependencyProperty property, object value)
        {
            if (_Manager.CanSetProperty(zone, property))
            {
                _Manager.SetProperty(zone, property, value);
            }
        }
        /// <summary>
        /// Handles SelectFile for both browser dialog types. The modern dialog is checked first,
        /// and any other sender is ignored. The current source starts the file picker. A cancelled
        /// pick leaves the dialog's source unchanged.
        /// </summary>
        private void ExecuteWebSelectFile(object sender, ExecutedRoutedEventArgs e) {
            var wtzSender = sender as WebBrowserDialog;
            var wtzFIW = sender as WebBrowserModernDialog;
            IDataReference currentFile = null;
            if (wtzFIW != null) {
                currentFile = wtzFIW.Source;
            }
            else if (wtzSender != null) {
                currentFile = wtzSender.Source;
            }
            else {
                return;
            }

            IDataReference newFile;
            if (this.SelectWebFile(currentFile, out newFile)) {
                if (wtzSender != null) {
                    wtzSender.Source = newFile;
                }
                if (wtzFIW != null) {
                    wtzFIW.Source = newFile;
                }
            }
        }

        private bool SelectWebFile(IDataReference currentFile, out IDataReference newFile) {
            // Delegates to SelectFile with the "WebPath" key and the web file filters.
            return this.SelectFile("WebPath", currentFile, this.WebFilters, out newFile);
        }

        #endregion

        #region IDialogManager Members

        /// <summary>
        /// Shows the color picker centred on its owner, with the shared Colors palette. On cancel
        /// it returns false with the original color.
        /// </summary>
        public bool SelectColor(Color currentColor, out Color newColor) {
            ColorSelectDialog colorSelectDlg = new ColorSelectDialog();
            colorSelectDlg.Colors = this.Colors;
            colorSelectDlg.Color = currentColor;
            colorSelectDlg.WindowStartupLocation = WindowStartupLocation.CenterOwner;
            bool? dialogResult = this.ShowDialog(colorSelectDlg);
            if (dialogResult != null && dialogResult == true) {
                newColor = colorSelectDlg.Color;
                return true;
            }
            newColor = currentColor;
            return false;
        }

        /// <summary>
        /// Unlike SelectColor, a cancel returns null rather than the current collection.
        /// </summary>
        public bool SelectBrushCollection(IList<SolidColorBrush> currentBrushCollection, out IList<SolidColorBrush> newBrushCollection) {
            ColorCollectionSelectDialog colorCollectionSelectDlg = new ColorCollectionSelectDialog();
            colorCollectionSelectDlg.ColorList = currentBrushCollection;
            colorCollectionSelectDlg.Title = Properties.Resources.ColorCollectionDialogCaption;
            colorCollectionSelectDlg.WindowStartupLocation = WindowStartupLocation.CenterOwner;
            bool? dialogResult = this.ShowDialog(colorCollectionSelectDlg);
            if (dialogResult != null && dialogResult == true) {
                newBrushCollection = colorCollectionSelectDlg.ColorList;
                return true;
            }
            newBrushCollection = null;
            return false;
        }
        #endregion

        #region IColorDialogManager Members

        /// <summary>
        /// Only a SolidColorBrush fills the picker; any other brush leaves the picker's own
        /// starting color. An unchanged color returns the same brush instance, so callers can
        /// detect no change by reference. Otherwise a new brush is created. On cancel the result is
        /// null.
        /// </summary>
        public bool SelectBrush(Brush currentBrush, out Brush newBrush) {
            ColorSelectDialog colorSelectDlg = new ColorSelectDialog();
            colorSelectDlg.Colors = this.Colors;
            SolidColorBrush currentColorBrush = currentBrush as SolidColorBrush;
            if (currentColorBrush != null) {
                colorSelectDlg.Color = currentColorBrush.Color;
            }
            colorSelectDlg.WindowStartupLocation = WindowStartupLocation.CenterOwner;
            bool? dialogResult = this.ShowDialog(colorSelectDlg);
            if (dialogResult != null && dialogResult == true) {
                if (currentColorBrush != null && colorSelectDlg.Color == currentColorBrush.Color) {
                    newBrush = currentColorBrush;
                }
                else {
                    newBrush = new SolidColorBrush(colorSelectDlg.Color);
                }
                return true;
            }
            newBrush = null;
            return false;
        }
        #endregion

        #region IDialogManager Members

        public bool SelectImage(IMediaSelector currentSelector, out IMediaSelector newSelector) {
            string filePath;
            string currentPath = string.Empty;
            // An existing path is passed on only for selectors that are not image cell selectors
            // and have a reference. Otherwise the picker starts from an empty path.
            if (currentSelector != null && !(currentSelector is Daltemex.Presentation.Data.ImageCellSelector) && currentSelector.DataReference != null) {
                currentPath = currentSelector.DataReference.Pointer.ToString();
            }
            if (this.SelectFile("LayoutImagePath", System.Environment.GetFolderPath(System.Environment.SpecialFolder.MyPictures), DataPathUtils.DefaultDataServerPath(DataPathUtils.DestinationType.Content), currentPath, this.ImageFilters, out filePath)) {
                // The first image filter becomes the gallery filter. CreateMediaSelector can
                // return null, so true may come back with a null selector.
                newSelector = this.CreateMediaSelector(filePath, this.ImageFilters[0]);
                return true;
            }
            newSelector = null;
            return false;
        }

        /// <summary>
        /// Same flow as SelectImage, but under the "PdfPath" key with the PDF filters.
        /// </summary>
        public bool SelectPdf(IMediaSelector currentSelector, out IMediaSelector newSelector)
        {
            string filePath;
            string currentPath = string.Empty;
            if (currentSelector != null && !(currentSelector is Daltemex.Presentation.Data.ImageCellSelector) && currentSelector.DataReference != null)
            {
                currentPath = currentSelector.DataReference.Pointer.ToString();
            }
            if (this.SelectFile("PdfPath", System.Environment.GetFolderPath(System.Environment.SpecialFolder.MyPictures), DataPathUtils.DefaultDataServerPath(DataPathUtils.DestinationType.Content), currentPath, this.PdfFilters, out filePath))
            {
                newSelector = this.CreateMediaSelector(filePath, this.PdfFilters[0]);
                return true;
            }
            newSelector = null;
            return false;
        }

        /// <summary>
        /// Takes the current path as a plain string. A null string becomes empty.
        /// </summary>
        public bool SelectPdf(string currentSelector, out IMediaSelector newSelector)
        {
            string filePath;
            string currentPath = string.Empty;
            if (currentSelector != null)
            {
                currentPath = currentSelector;
            }
            if (this.SelectFile("PdfPath", System.Environment.GetFolderPath(System.Environment.SpecialFolder.MyPictures), DataPathUtils.DefaultDataServerPath(DataPathUtils.DestinationType.Content), currentPath, this.PdfFilters, out filePath))
            {
                newSelector = this.CreateMediaSelector(filePath, this.PdfFilters[0]);
                return true;
            }
            newSelector = null;
            return false;
        }

        /// <summary>
        /// Turns a picked path into a selector. Locator paths are resolved through
        /// CurrentConnection: file, playlist and stream pointers give a static selector, and folder
        /// or image folder pointers give a gallery selector filtered by filters. Other paths are
        /// checked against the local disk: an existing file gives a static selector, and an
        /// existing folder gives a filtered gallery. Every other case, including no connection or
        /// an unresolved pointer, returns null.
        /// </summary>
        private IMediaSelector CreateMediaSelector(string path, string filters = null) {
            bool isLocator = LocatorTokenizer.IsLocator(path);
            if (isLocator) {
                if (this.CurrentConnection == null) {
                    return null;
                }
                var pointer = this.CurrentConnection.ResolvePointer(path);
                if (pointer == null) {
                    return null;
                }
                if (pointer.Type == PointerType.File || pointer.Type == PointerType.Playlist || pointer.Type == PointerType.Stream) {
                    var selector = new StaticMediaSelector(new ValueReference(this.CurrentConnection, pointer));
                    return selector;
                }
                else if (pointer.Type == PointerType.Folder || pointer.Type == PointerType.ImageFolder) {
                    return new GalleryMediaSelector(new ValueReference(this.CurrentConnection, pointer)) { Filter = filters };
                }
            }
            else {
                if (File.Exists(path)) {
                    var fileItem = FileSystemDataSource.Local.GetFile(path);
                    var selector = new StaticMediaSelector(new ValueReference(FileSystemDataSource.Local, fileItem.Pointer));
                    return selector;
                }
                else if (Directory.Exists(path)) {
                    var folderItem = FileSystemDataSource.Local.GetFolder(path);
                    return new GalleryMediaSelector(new ValueReference(FileSystemDataSource.Local, folderItem.Pointer)) { Filter = filters };
                }
            }
            return null;
        }

        #endregion
    }
}
