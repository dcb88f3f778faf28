// Stand-in for the members of the layout engine's zones (Daltemex.Presentation.Zones) that the Layout Designer calls
// beside their settings: resizing and closing a zone, a container's stacking order, a chart's elements, a table's new
// cells and even rows, a text zone's document (its blocks, bullets and numbering), a media zone's duration once its
// media opens, and the settings of QR code, shape, layout, playlist and web zones.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;
using Daltemex.Presentation.ChartElements;
using Daltemex.Presentation.Data;

namespace Daltemex.Presentation.Zones
{
    public abstract partial class BaseZone
    {
        /// <summary>True between BeginResize and EndResize (while the designer drags the zone's size).</summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public bool IsResizing { get; private set; }

        /// <summary>True once the zone is closed (taken out of its layout for good, as a removed zone is).</summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public bool IsClosed { get; private set; }

        public void BeginResize()
        {
            IsResizing = true;
        }

        public void EndResize()
        {
            IsResizing = false;
            InvalidateMeasure();
        }

        /// <summary>Closes the zone and the zones below it.</summary>
        public virtual void Close()
        {
            IsClosed = true;
            var container = this as ContainerZone;
            if (container != null)
                foreach (var child in container.Children)
                    child.Close();
        }

        /// <summary>How the property gets its value (set, bound to data, animated).</summary>
        public PropertyType GetPropertyType(DependencyProperty property)
        {
            return PropertyExtensionManager.GetPropertyType(this, property);
        }
    }

    public partial class ContainerZone
    {
        /// <summary>Whether the container's zones are cut off at its edges.</summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public bool ContentClipToBounds
        {
            get { return ClipToBounds; }
            set { ClipToBounds = value; }
        }

        /// <summary>Puts the zone behind the container's other zones (the first child is drawn first).</summary>
        public void SendToBack(BaseZone zone)
        {
            SetIndex(zone, 0);
        }

        /// <summary>Puts the zone in front of the container's other zones.</summary>
        public void SendToFront(BaseZone zone)
        {
            SetIndex(zone, Children.Count - 1);
        }

        /// <summary>Moves the zone to the stacking place (cut to the first and last place).</summary>
        public void SetIndex(BaseZone zone, int index)
        {
            int current = Children.IndexOf(zone);
            if (current < 0)
                throw new ArgumentException("The zone is not in this container.", "zone");
            index = Math.Max(0, Math.Min(Children.Count - 1, index));
            if (index == current)
                return;
            Children.Move(current, index);
            foreach (var child in Children)
                child.RaisePropertyChanged("ZIndex");
        }
    }

    public partial class ChartZone
    {
        readonly ObservableCollection<ChartElement> _ChartElements = new ObservableCollection<ChartElement>();

        /// <summary>The chart's elements: its plot area, axes and constant lines.</summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        public ObservableCollection<ChartElement> ChartElements
        {
            get { return _ChartElements; }
        }

        /// <summary>The constant lines among the chart's elements.</summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public IList<ChartConstantLine> ConstantLines
        {
            get { return _ChartElements.OfType<ChartConstantLine>().ToList(); }
        }

        /// <summary>
        /// Gives a new chart its elements (a plot area, an X and a Y axis and a constant line) and the chart type the
        /// designer chose (a ChartType or a chart type wrapper; anything else leaves the type unset).
        /// </summary>
        public void SetupNewChartZone(object chartType)
        {
            if (_ChartElements.Count == 0)
            {
                _ChartElements.Add(new ChartAreaElement());
                _ChartElements.Add(new ChartAxisElement { AxisType = AxisType.X });
                _ChartElements.Add(new ChartAxisElement { AxisType = AxisType.Y });
                _ChartElements.Add(new ChartConstantLine { ShowLine = false });
            }
            var wrapper = chartType as ChartTypeWrapper;
            if (wrapper != null)
                ChartType = wrapper.NativeChartType;
            else if (chartType is ChartType)
                ChartType = (ChartType)chartType;
        }
    }

    public partial class LayoutZone
    {
        /// <summary>The identity that tells a layout zone from its copies (a copy gets a new one), so a layout cannot hold itself.</summary>
        public static readonly DependencyProperty RecursionIDProperty = PropertyManager.Register<Guid>("RecursionID", typeof(LayoutZone));
        public Guid RecursionID { get { return (Guid)GetValue(RecursionIDProperty); } set { SetValue(RecursionIDProperty, value); } }
    }

    public partial class PlaylistZone
    {
        public static readonly DependencyProperty RecursionIDProperty = PropertyManager.Register<Guid>("RecursionID", typeof(PlaylistZone));
        public Guid RecursionID { get { return (Guid)GetValue(RecursionIDProperty); } set { SetValue(RecursionIDProperty, value); } }
    }

    public partial class MediaZone
    {
        /// <summary>What the media zone's current content is.</summary>
        public enum ContentType
        {
            Media,
            Audio,
            Text,
            Web,
        }

        MediaElement _Player;

        /// <summary>Raised when the zone's media opens (its length is then known).</summary>
        public event EventHandler MediaOpened;

        /// <summary>Set once the designer took the zone's duration from its opened media.</summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public bool WasPreviouslyOpened { get; set; }

        /// <summary>The kind of the content the zone's source names, from its file's extension.</summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public ContentType CurrentContentType
        {
            get
            {
                var path = Source == null || Source.DataReference == null || Source.DataReference.Pointer == null ? null : Source.DataReference.Pointer.FullPath;
                var extension = path == null ? string.Empty : System.IO.Path.GetExtension(path).ToLowerInvariant();
                switch (extension)
                {
                    case ".htm":
                    case ".html":
                    case ".php":
                    case ".asp":
                    case ".jsp":
                        return ContentType.Web;
                    case ".txt":
                    case ".rtf":
                        return ContentType.Text;
                    case ".wav":
                    case ".mp3":
                    case ".wma":
                    case ".mid":
                    case ".midi":
                    case ".aif":
                    case ".aiff":
                        return ContentType.Audio;
                    default:
                        return ContentType.Media;
                }
            }
        }

        /// <summary>The length of the zone's opened media (null before it opens, or when it has none).</summary>
        public TimeSpan? GetMediaDuration()
        {
            return _Player != null && _Player.NaturalDuration.HasTimeSpan ? _Player.NaturalDuration.TimeSpan : (TimeSpan?)null;
        }

        /// <summary>Opens the zone's media (a file or address) in WPF's media player; MediaOpened follows when it is read.</summary>
        protected override void OnPropertyChanged(DependencyPropertyChangedEventArgs e)
        {
            base.OnPropertyChanged(e);
            if (e.Property != SourceProperty)
                return;
            var selector = e.NewValue as IMediaSelector;
            var pointer = selector == null || selector.DataReference == null ? null : selector.DataReference.Pointer;
            Uri uri;
            if (pointer == null || !Uri.TryCreate(pointer.FullPath, UriKind.Absolute, out uri))
                return;
            if (_Player == null)
            {
                _Player = new MediaElement { LoadedBehavior = System.Windows.Controls.MediaState.Manual, IsMuted = true };
                _Player.MediaOpened += (sender, args) =>
                {
                    var handler = MediaOpened;
                    if (handler != null)
                        handler(this, EventArgs.Empty);
                };
                Content = _Player;
            }
            _Player.Source = uri;
        }
    }

    public partial class QRCodeZone
    {
        /// <summary>What a QR code zone encodes.</summary>
        public enum QRCodeType
        {
            Static,
            Text,
            CodeWifi,
        }

        public static readonly DependencyProperty SelectedQRCodeTypeProperty = PropertyManager.Register<QRCodeType>("SelectedQRCodeType", typeof(QRCodeZone));
        public QRCodeType SelectedQRCodeType { get { return (QRCodeType)GetValue(SelectedQRCodeTypeProperty); } set { SetValue(SelectedQRCodeTypeProperty, value); } }
        public static readonly DependencyProperty BrowserLeftProperty = PropertyManager.Register<double>("BrowserLeft", typeof(QRCodeZone));
        public double BrowserLeft { get { return (double)GetValue(BrowserLeftProperty); } set { SetValue(BrowserLeftProperty, value); } }
        public static readonly DependencyProperty BrowserTopProperty = PropertyManager.Register<double>("BrowserTop", typeof(QRCodeZone));
        public double BrowserTop { get { return (double)GetValue(BrowserTopProperty); } set { SetValue(BrowserTopProperty, value); } }
        public static readonly DependencyProperty BrowserWidthProperty = PropertyManager.Register<double>("BrowserWidth", typeof(QRCodeZone), 800d);
        public double BrowserWidth { get { return (double)GetValue(BrowserWidthProperty); } set { SetValue(BrowserWidthProperty, value); } }
        public static readonly DependencyProperty BrowserHeightProperty = PropertyManager.Register<double>("BrowserHeight", typeof(QRCodeZone), 600d);
        public double BrowserHeight { get { return (double)GetValue(BrowserHeightProperty); } set { SetValue(BrowserHeightProperty, value); } }
    }

    public partial class ShapeZone
    {
        /// <summary>The zone's shape (its ShapeType setting; setting none leaves it as it is).</summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public ShapeType? Shape
        {
            get { return ShapeType; }
            set { if (value.HasValue) ShapeType = value.Value; }
        }
    }

    public partial class TableZone
    {
        /// <summary>The font a new table's cells start with.</summary>
        public static readonly FontFamily DefaultFontFamily = new FontFamily("Segoe UI");

        /// <summary>A new empty cell of the table at the row and column, in the table's font.</summary>
        public TableCell CreateCell(int row, int column, string text)
        {
            return new TableCell { Row = row, Column = column, Text = text, FontFamily = FontFamily ?? DefaultFontFamily, FontSize = FontSize };
        }

        /// <summary>Gives every row the same share of the table's height.</summary>
        public void DistributeRowsEven()
        {
            foreach (var row in RowCollection)
                row.Height = new GridLength(1, GridUnitType.Star);
        }
    }

    public partial class TextZone
    {
        /// <summary>Copies of the blocks of the zone's document (its text as paragraphs when it holds plain text; null without text).</summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public IEnumerable<Block> Blocks
        {
            get
            {
                var document = Document;
                return document == null ? null : DocumentCloner.Clone(document).Blocks.ToList();
            }
        }

        FlowDocument Document
        {
            get
            {
                var value = Source == null || Source.Selection == null ? null : Source.Selection.Value;
                var document = value as FlowDocument;
                if (document != null)
                    return document;
                var text = value as string;
                return text == null ? null : new FlowDocument(new Paragraph(new Run(text)));
            }
        }

        /// <summary>Turns the text into a bulleted list, or back into paragraphs when it is one.</summary>
        public void ToggleBullets()
        {
            ToggleList(TextMarkerStyle.Disc);
        }

        /// <summary>Turns the text into a numbered list, or back into paragraphs when it is one.</summary>
        public void ToggleNumbering()
        {
            ToggleList(TextMarkerStyle.Decimal);
        }

        void ToggleList(TextMarkerStyle marker)
        {
            var source = Document;
            if (source == null)
                return;
            var document = DocumentCloner.Clone(source);
            var blocks = document.Blocks.ToList();
            document.Blocks.Clear();
            var list = blocks.Count == 1 ? blocks[0] as List : null;
            if (list != null && list.MarkerStyle == marker)
            {
                foreach (var item in list.ListItems.ToList())
                    foreach (var block in item.Blocks.ToList())
                    {
                        item.Blocks.Remove(block);
                        document.Blocks.Add(block);
                    }
            }
            else
            {
                var newList = new List { MarkerStyle = marker };
                foreach (var block in blocks)
                {
                    var oldList = block as List;
                    if (oldList != null)
                        foreach (var item in oldList.ListItems.ToList())
                        {
                            oldList.ListItems.Remove(item);
                            newList.ListItems.Add(item);
                        }
                    else
                    {
                        var item = new ListItem();
                        item.Blocks.Add(block);
                        newList.ListItems.Add(item);
                    }
                }
                document.Blocks.Add(newList);
            }
            Source = new StaticData(document);
        }
    }

    public partial class WebZone
    {
        /// <summary>The device pixels per unit of WPF's 96-dpi coordinates on this screen (a web zone's browser works in device pixels).</summary>
        public static double DpiFactor
        {
            get
            {
                using (var graphics = System.Drawing.Graphics.FromHwnd(IntPtr.Zero))
                    return graphics.DpiX / 96.0;
            }
        }

        public static readonly DependencyProperty AdornerRotationAngleProperty = PropertyManager.Register<double>("AdornerRotationAngle", typeof(WebZone));
        public double AdornerRotationAngle { get { return (double)GetValue(AdornerRotationAngleProperty); } set { SetValue(AdornerRotationAngleProperty, value); } }
        public static readonly DependencyProperty ContentClipToBoundsProperty = PropertyManager.Register<bool>("ContentClipToBounds", typeof(WebZone), true);
        public bool ContentClipToBounds { get { return (bool)GetValue(ContentClipToBoundsProperty); } set { SetValue(ContentClipToBoundsProperty, value); } }
        public static readonly DependencyProperty DebugLinesOnProperty = PropertyManager.Register<bool>("DebugLinesOn", typeof(WebZone));
        public bool DebugLinesOn { get { return (bool)GetValue(DebugLinesOnProperty); } set { SetValue(DebugLinesOnProperty, value); } }
        public static readonly DependencyProperty StretchProperty = PropertyManager.Register<Stretch>("Stretch", typeof(WebZone), Stretch.None);
        public Stretch Stretch { get { return (Stretch)GetValue(StretchProperty); } set { SetValue(StretchProperty, value); } }
    }

    public partial class WebZoneModern
    {
        /// <summary>True for a modern web zone made from an older web zone by the designer's conversion.</summary>
        public static readonly DependencyProperty IsFromConversionProperty = PropertyManager.Register<bool>("IsFromConversion", typeof(WebZoneModern));
        public bool IsFromConversion { get { return (bool)GetValue(IsFromConversionProperty); } set { SetValue(IsFromConversionProperty, value); } }
        public static readonly DependencyProperty WebAutomationTasksProperty = PropertyManager.Register<Daltemex.Presentation.Zones.Resources.Web.Automation.WebAutomationTaskCollection>("WebAutomationTasks", typeof(WebZoneModern));
        public Daltemex.Presentation.Zones.Resources.Web.Automation.WebAutomationTaskCollection WebAutomationTasks { get { return (Daltemex.Presentation.Zones.Resources.Web.Automation.WebAutomationTaskCollection)GetValue(WebAutomationTasksProperty); } set { SetValue(WebAutomationTasksProperty, value); } }
    }

    public partial class SceneZone
    {
        readonly ObservableCollection<Daltemex.Presentation.Media3D.SceneElement> _Children = new ObservableCollection<Daltemex.Presentation.Media3D.SceneElement>();

        /// <summary>The scene's elements (lights, the zones shown in it).</summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        public ObservableCollection<Daltemex.Presentation.Media3D.SceneElement> Children
        {
            get { return _Children; }
        }
    }
}

namespace Daltemex.Presentation.Media3D
{
    public abstract partial class SceneElement
    {
        /// <summary>The element's place in the scene (its 3D transforms).</summary>
        public static readonly DependencyProperty TransformsProperty = PropertyManager.Register<System.Windows.Media.Media3D.Transform3DCollection>("Transforms", typeof(SceneElement));
        public System.Windows.Media.Media3D.Transform3DCollection Transforms { get { return (System.Windows.Media.Media3D.Transform3DCollection)GetValue(TransformsProperty); } set { SetValue(TransformsProperty, value); } }
    }
}

namespace Daltemex.Presentation
{
    /// <summary>Copies a flow document (as XAML), so its blocks can be put into another document.</summary>
    public static class DocumentCloner
    {
        public static FlowDocument Clone(FlowDocument document)
        {
            if (document == null)
                return null;
            var xaml = System.Windows.Markup.XamlWriter.Save(document);
            return (FlowDocument)System.Windows.Markup.XamlReader.Parse(xaml);
        }
    }
}
