// Stand-in for the layout engine's layout file (Daltemex.Presentation.PresentationFile): a layout's content (its root
// container and the zones below it) with the design settings the Layout Designer keeps in it (grid, guides, rulers,
// timeline order). Save writes it as XML (the design settings as attributes, the content as XAML); Load reads it back,
// binding the data references to the data sources among the loading designer's services, so a saved layout opens
// again as it was.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Xml;
using System.Xml.Linq;
using Daltemex.Presentation.Data;
using Daltemex.Presentation.Markup;
using Daltemex.Presentation.Zones;

namespace Daltemex.Presentation
{
    public class PresentationFile
    {
        public const string RootElementName = "Presentation";

        /// <summary>The version of the layout file this engine writes.</summary>
        public const int Version = 1;
        const string ContentElementName = "Content";

        public PresentationFile(ContainerZone content)
        {
            if (content == null)
                throw new ArgumentNullException("content");
            Content = content;
            GridColor = new SolidColorBrush(Color.FromRgb(215, 215, 215));
            GuideColor = new SolidColorBrush(Color.FromRgb(102, 255, 255));
            GridTicks = 20;
            GuidesVisible = true;
            TimelineSortDirection = ListSortDirection.Ascending;
        }

        public ContainerZone Content { get; private set; }

        /// <summary>Where the layout is kept: a data-server locator or a file path.</summary>
        public string Location { get; set; }

        public string ModifiedBy { get; set; }

        public DateTime Modified { get; set; }

        public Brush GridColor { get; set; }

        public int GridTicks { get; set; }

        public bool GridShowMinors { get; set; }

        public bool GridVisible { get; set; }

        public bool SnapToGridEnabled { get; set; }

        public bool RulersVisible { get; set; }

        public Brush GuideColor { get; set; }

        public bool GuidesLocked { get; set; }

        public bool GuidesVisible { get; set; }

        /// <summary>The user's guide lines, as the designer's snap manager writes them.</summary>
        public string GuidesData { get; set; }

        public ZoneSortOrder TimelineSort { get; set; }

        public ListSortDirection TimelineSortDirection { get; set; }

        public bool IsClosed { get; private set; }

        /// <summary>A new layout: an empty root container of the size, with the design settings given.</summary>
        public static PresentationFile CreateNew(double width, double height, bool showGrid, Brush gridColor, int gridLineSpacing,
            bool showSubdivisions, bool snapToGrid, bool showRulers, Brush guideColor)
        {
            var root = new ContainerZone { Width = width, Height = height, Name = "Layout" };
            return new PresentationFile(root)
            {
                GridVisible = showGrid,
                GridColor = gridColor,
                GridTicks = gridLineSpacing,
                GridShowMinors = showSubdivisions,
                SnapToGridEnabled = snapToGrid,
                RulersVisible = showRulers,
                GuideColor = guideColor,
                Modified = DateTime.Now
            };
        }

        /// <summary>The data references the layout's zones hold (values, bindings, media selectors), each once.</summary>
        public IEnumerable<IDataReference> References
        {
            get
            {
                var found = new List<IDataReference>();
                foreach (var zone in new BaseZone[] { Content }.Concat(Content.Descendants))
                    Collect(zone, found);
                return found.Distinct().ToArray();
            }
        }

        public string Save()
        {
            var text = new StringBuilder();
            using (var writer = XmlWriter.Create(text, new XmlWriterSettings { Indent = true, OmitXmlDeclaration = true }))
                Save(writer);
            return text.ToString();
        }

        public void Save(XmlWriter writer)
        {
            if (writer == null)
                throw new ArgumentNullException("writer");
            Modified = DateTime.Now;
            ToXml().Save(writer);
            writer.Flush();
        }

        public static PresentationFile Load(string xml, IServiceProvider services, bool designMode)
        {
            if (string.IsNullOrEmpty(xml))
                throw new PresentationLoadException("The layout is empty.");
            XElement element;
            try
            {
                element = XElement.Parse(xml);
            }
            catch (XmlException e)
            {
                throw new PresentationLoadException("The layout is not XML: " + e.Message, e);
            }
            return Load(element, services, designMode);
        }

        /// <summary>Reads a layout Save wrote; its references are bound to the data sources among the services.</summary>
        public static PresentationFile Load(XElement element, IServiceProvider services, bool designMode)
        {
            if (element == null || element.Name.LocalName != RootElementName)
                throw new PresentationLoadException("This is not a layout.");
            var contentElement = element.Element(ContentElementName);
            var xaml = contentElement == null ? null : contentElement.Elements().Select(e => e.ToString(SaveOptions.DisableFormatting)).FirstOrDefault();
            ContainerZone content;
            try
            {
                content = ZoneSerializer.Deserialize(xaml, services) as ContainerZone;
            }
            catch (XmlException e)
            {
                throw new PresentationLoadException("The layout's content cannot be read: " + e.Message, e);
            }
            catch (System.Windows.Markup.XamlParseException e)
            {
                throw new PresentationLoadException("The layout's content cannot be read: " + e.Message, e);
            }
            if (content == null)
                throw new PresentationLoadException("The layout has no content.");
            foreach (var zone in new BaseZone[] { content }.Concat(content.Descendants))
                zone.Services = services;
            var file = new PresentationFile(content)
            {
                ModifiedBy = (string)element.Attribute("ModifiedBy"),
                GridTicks = Read(element, "GridTicks", 20),
                GridShowMinors = Read(element, "GridShowMinors", false),
                GridVisible = Read(element, "GridVisible", false),
                SnapToGridEnabled = Read(element, "SnapToGridEnabled", false),
                RulersVisible = Read(element, "RulersVisible", false),
                GuidesLocked = Read(element, "GuidesLocked", false),
                GuidesVisible = Read(element, "GuidesVisible", true),
                GuidesData = (string)element.Attribute("GuidesData"),
                TimelineSort = Read(element, "TimelineSort", default(ZoneSortOrder)),
                TimelineSortDirection = Read(element, "TimelineSortDirection", ListSortDirection.Ascending),
            };
            var modified = (string)element.Attribute("Modified");
            DateTime when;
            if (modified != null && DateTime.TryParse(modified, CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind, out when))
                file.Modified = when;
            file.GridColor = ReadBrush(element, "GridColor") ?? file.GridColor;
            file.GuideColor = ReadBrush(element, "GuideColor") ?? file.GuideColor;
            return file;
        }

        /// <summary>The renderer's content cache (the files the zones show, copied for playing) is not rebuilt: nothing is cached.</summary>
        public void CacheContent()
        {
        }

        /// <summary>Binds the zones' references that a loading left unbound to the data sources of the zones' services.</summary>
        public void Build()
        {
            foreach (var zone in new BaseZone[] { Content }.Concat(Content.Descendants))
            {
                var sources = zone.Services == null ? null : zone.Services.GetService(typeof(IDataSourceProvider)) as IDataSourceProvider;
                if (sources == null)
                    continue;
                var local = zone.GetLocalValueEnumerator();
                var unbound = new List<KeyValuePair<DependencyProperty, ValueReference>>();
                while (local.MoveNext())
                {
                    var reference = local.Current.Value as ValueReference;
                    if (reference != null && reference.DataSource == null && !local.Current.Property.ReadOnly)
                        unbound.Add(new KeyValuePair<DependencyProperty, ValueReference>(local.Current.Property, reference));
                }
                foreach (var pair in unbound)
                    zone.SetValue(pair.Key, sources.ResolveReference(pair.Value));
            }
        }

        public void Close()
        {
            IsClosed = true;
        }

        XElement ToXml()
        {
            var element = new XElement(RootElementName,
                new XAttribute("Version", Version),
                new XAttribute("Modified", Modified.ToString("o", CultureInfo.InvariantCulture)),
                new XAttribute("GridTicks", GridTicks),
                new XAttribute("GridShowMinors", GridShowMinors),
                new XAttribute("GridVisible", GridVisible),
                new XAttribute("SnapToGridEnabled", SnapToGridEnabled),
                new XAttribute("RulersVisible", RulersVisible),
                new XAttribute("GuidesLocked", GuidesLocked),
                new XAttribute("GuidesVisible", GuidesVisible),
                new XAttribute("TimelineSort", TimelineSort),
                new XAttribute("TimelineSortDirection", TimelineSortDirection));
            if (ModifiedBy != null)
                element.SetAttributeValue("ModifiedBy", ModifiedBy);
            if (GuidesData != null)
                element.SetAttributeValue("GuidesData", GuidesData);
            WriteBrush(element, "GridColor", GridColor);
            WriteBrush(element, "GuideColor", GuideColor);
            element.Add(new XElement(ContentElementName, XElement.Parse(ZoneSerializer.Serialize(Content))));
            return element;
        }

        static void Collect(DependencyObject owner, List<IDataReference> found)
        {
            var local = owner.GetLocalValueEnumerator();
            while (local.MoveNext())
            {
                var value = local.Current.Value;
                var binding = value as PropertyBinding;
                var selector = value as Selector;
                var reference = value as IDataReference;
                if (binding != null)
                    reference = binding.DataReference;
                else if (selector != null)
                    reference = selector.DataReference;
                if (reference != null && reference.Pointer != null)
                    found.Add(reference);
            }
        }

        static T Read<T>(XElement element, string name, T fallback)
        {
            var attribute = element.Attribute(name);
            if (attribute == null)
                return fallback;
            try
            {
                return (T)TypeDescriptor.GetConverter(typeof(T)).ConvertFromInvariantString(attribute.Value);
            }
            catch (Exception e) when (e is FormatException || e is ArgumentException || e is NotSupportedException)
            {
                return fallback;
            }
        }

        static void WriteBrush(XElement element, string name, Brush brush)
        {
            var solid = brush as SolidColorBrush;
            if (solid != null)
                element.SetAttributeValue(name, solid.Color.ToString(CultureInfo.InvariantCulture));
        }

        static Brush ReadBrush(XElement element, string name)
        {
            var text = (string)element.Attribute(name);
            if (text == null)
                return null;
            try
            {
                return new SolidColorBrush((Color)ColorConverter.ConvertFromString(text));
            }
            catch (FormatException)
            {
                return null;
            }
        }
    }
}
