// Stand-in for the layout engine's wayfinding map model (Daltemex.Presentation.Wayfinding.Data), as the Map Builder (017)
// calls it: a map container holds map areas (floors, each over a background image), the points placed on them and the
// links between points (within an area, or across areas for lifts and stairs); the container tells each addition and
// removal; a map file saves the container as XML and loads it back; the path calculator finds the shortest route along
// the open links in their directions (Dijkstra over the links' costs). Points and links are dependency objects whose
// properties are registered with plain (WindowsBase) metadata.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Xml;
using System.Xml.Linq;
using Daltemex.Data;
using Daltemex.Presentation.Data;

namespace Daltemex.Presentation.Wayfinding.Data
{
    /// <summary>A point of a map: where it is, its kind, its name and tags, and whether routes may pass it.</summary>
    public class MapPoint : DependencyObject
    {
        public static readonly DependencyProperty CoordinatesProperty = Register<Point>("Coordinates", default(Point));
        public static readonly DependencyProperty PIDProperty = Register<string>("PID", null);
        public static readonly DependencyProperty TypeProperty = Register<MapPointType>("Type", MapPointType.Destination);
        public static readonly DependencyProperty NameProperty = Register<string>("Name", null);
        public static readonly DependencyProperty StatusProperty = Register<RouteStatus>("Status", RouteStatus.Enabled);
        public static readonly DependencyProperty TagsProperty = Register<string>("Tags", null);
        public static readonly DependencyProperty ShowInDirectoryProperty = Register<bool>("ShowInDirectory", false);
        public static readonly DependencyProperty IsLockedProperty = Register<bool>("IsLocked", false);

        static DependencyProperty Register<T>(string name, T defaultValue)
        {
            return DependencyProperty.Register(name, typeof(T), typeof(MapPoint), new PropertyMetadata(defaultValue));
        }

        public MapPoint()
        {
            Id = Guid.NewGuid();
            Links = new List<MapLink>();
        }

        public MapPoint(Point position, MapPointType type) : this()
        {
            Coordinates = position;
            Type = type;
        }

        /// <summary>The point's identity in the map (kept in the map file; links name their points by it).</summary>
        public Guid Id { get; internal set; }

        public int MapAreaIndex { get; set; }

        public Point Coordinates { get { return (Point)GetValue(CoordinatesProperty); } set { SetValue(CoordinatesProperty, value); } }

        public string PID { get { return (string)GetValue(PIDProperty); } set { SetValue(PIDProperty, value); } }

        public MapPointType Type { get { return (MapPointType)GetValue(TypeProperty); } set { SetValue(TypeProperty, value); } }

        public string Name { get { return (string)GetValue(NameProperty); } set { SetValue(NameProperty, value); } }

        public RouteStatus Status { get { return (RouteStatus)GetValue(StatusProperty); } set { SetValue(StatusProperty, value); } }

        public string Tags { get { return (string)GetValue(TagsProperty); } set { SetValue(TagsProperty, value); } }

        public bool ShowInDirectory { get { return (bool)GetValue(ShowInDirectoryProperty); } set { SetValue(ShowInDirectoryProperty, value); } }

        public bool IsLocked { get { return (bool)GetValue(IsLockedProperty); } set { SetValue(IsLockedProperty, value); } }

        /// <summary>The links that start or end at this point (kept by the container).</summary>
        internal List<MapLink> Links { get; private set; }

        public bool IsLinked { get { return Links.Count > 0; } }

        /// <summary>Linked to a point of another area.</summary>
        public bool IsCrossLinked { get { return Links.Any(l => l.StartPoint.MapAreaIndex != l.EndPoint.MapAreaIndex); } }

        public override string ToString()
        {
            return PID ?? Name ?? Id.ToString();
        }
    }

    /// <summary>An edge of a graph between two nodes.</summary>
    public interface IGraphEdge<T>
    {
        T StartPoint { get; }

        T EndPoint { get; }
    }

    /// <summary>A link between two points: the ways it may be walked, whether it is open, and its costs each way.</summary>
    public class MapLink : DependencyObject, IGraphEdge<MapPoint>
    {
        public static readonly DependencyProperty DirectionProperty = DependencyProperty.Register("Direction", typeof(RouteDirection), typeof(MapLink), new PropertyMetadata(RouteDirection.Both));
        public static readonly DependencyProperty StatusProperty = DependencyProperty.Register("Status", typeof(RouteStatus), typeof(MapLink), new PropertyMetadata(RouteStatus.Enabled));

        Guid _StartId;
        Guid _EndId;

        public MapLink()
        {
            DirectCost = double.NaN;
            ReverseCost = double.NaN;
        }

        public MapPoint StartPoint { get; set; }

        public MapPoint EndPoint { get; set; }

        /// <summary>The start point's id (a link read from XML knows its points by id until they are set).</summary>
        public Guid StartId { get { return StartPoint == null ? _StartId : StartPoint.Id; } }

        public Guid EndId { get { return EndPoint == null ? _EndId : EndPoint.Id; } }

        public RouteDirection Direction { get { return (RouteDirection)GetValue(DirectionProperty); } set { SetValue(DirectionProperty, value); } }

        public RouteStatus Status { get { return (RouteStatus)GetValue(StatusProperty); } set { SetValue(StatusProperty, value); } }

        /// <summary>The cost from start to end (NaN: the distance between the points).</summary>
        public double DirectCost { get; set; }

        public double ReverseCost { get; set; }

        internal double Cost(bool forward)
        {
            double cost = forward ? DirectCost : ReverseCost;
            if (!double.IsNaN(cost))
                return cost;
            if (StartPoint.MapAreaIndex != EndPoint.MapAreaIndex)
                return 1d;
            return (StartPoint.Coordinates - EndPoint.Coordinates).Length;
        }

        internal bool CanWalk(bool forward)
        {
            if (Status == RouteStatus.Disabled || Status == RouteStatus.Inactive)
                return false;
            switch (Direction)
            {
                case RouteDirection.StartEnd: return forward;
                case RouteDirection.EndStart: return !forward;
                default: return true;
            }
        }

        /// <summary>The link as XML (its points by id).</summary>
        public XElement ToXML()
        {
            var element = new XElement("MapLink", new XAttribute("Start", StartId), new XAttribute("End", EndId),
                new XAttribute("Direction", Direction), new XAttribute("Status", Status));
            if (!double.IsNaN(DirectCost)) element.SetAttributeValue("DirectCost", DirectCost);
            if (!double.IsNaN(ReverseCost)) element.SetAttributeValue("ReverseCost", ReverseCost);
            return element;
        }

        /// <summary>A link read from ToXML's element; its points are known by id (StartId, EndId) until they are set.</summary>
        public static MapLink LoadFromXML(XElement element)
        {
            if (element == null)
                throw new ArgumentNullException("element");
            return new MapLink
            {
                _StartId = (Guid)element.Attribute("Start"),
                _EndId = (Guid)element.Attribute("End"),
                Direction = (RouteDirection)Enum.Parse(typeof(RouteDirection), (string)element.Attribute("Direction")),
                Status = (RouteStatus)Enum.Parse(typeof(RouteStatus), (string)element.Attribute("Status")),
                DirectCost = (double?)element.Attribute("DirectCost") ?? double.NaN,
                ReverseCost = (double?)element.Attribute("ReverseCost") ?? double.NaN,
            };
        }
    }

    /// <summary>Points grouped together (moved and selected as one), by their ids.</summary>
    public class MapPointGroup
    {
        public MapPointGroup()
        {
            ChildrenId = new List<Guid>();
        }

        public List<Guid> ChildrenId { get; private set; }
    }

    /// <summary>An area of the map (a floor): its name, size and background image, and its number in the container.</summary>
    public class MapArea : INotifyPropertyChanged
    {
        public const string MapAreaDefaultPrefix = "Map Area";

        string _Name;
        IDataReference _ImageSource;
        double _Width = 1024;
        double _Height = 768;
        internal MapContainer Container;

        public event PropertyChangedEventHandler PropertyChanged;

        public int MapAreaIndex { get; set; }

        public string Name { get { return _Name; } set { _Name = value; OnPropertyChanged("Name"); } }

        /// <summary>The background image (a data-server item or a file).</summary>
        public IDataReference ImageSource { get { return _ImageSource; } set { _ImageSource = value; OnPropertyChanged("ImageSource"); } }

        /// <summary>The item the image reference points at (its value is the image file's address), or null.</summary>
        public IDataItem ImageDataItem { get { return _ImageSource == null ? null : _ImageSource.GetDataItem(); } }

        public double Width { get { return _Width; } set { _Width = value; OnPropertyChanged("Width"); } }

        public double Height { get { return _Height; } set { _Height = value; OnPropertyChanged("Height"); } }

        public IEnumerable<MapPoint> Points
        {
            get { return Container == null ? Enumerable.Empty<MapPoint>() : Container.GetAreaPoints(this); }
        }

        /// <summary>The links of the point to other points of this area.</summary>
        public IEnumerable<MapLink> GetMapLinks(MapPoint point)
        {
            if (point == null)
                return Enumerable.Empty<MapLink>();
            return point.Links.Where(l => l.StartPoint.MapAreaIndex == MapAreaIndex && l.EndPoint.MapAreaIndex == MapAreaIndex).ToArray();
        }

        public void Close()
        {
            PropertyChanged = null;
        }

        internal void OnPropertyChanged(string name)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
        }
    }

    public class MapPointEventArgs : EventArgs
    {
        public MapPointEventArgs(MapPoint mapPoint, MapContainerAction action, object userState)
        {
            MapPoint = mapPoint;
            Action = action;
            UserState = userState;
        }

        public MapPoint MapPoint { get; private set; }
        public MapContainerAction Action { get; private set; }
        public object UserState { get; private set; }
    }

    public class MapLinkEventArgs : EventArgs
    {
        public MapLinkEventArgs(MapLink mapLink, MapContainerAction action, object userState)
        {
            MapLink = mapLink;
            Action = action;
            UserState = userState;
        }

        public MapLink MapLink { get; private set; }
        public MapContainerAction Action { get; private set; }
        public object UserState { get; private set; }
    }

    /// <summary>
    /// The map: its areas, their points and the links; each addition and removal is told (with the caller's state). A
    /// point added without a PID gets the first free one ("P1", "P2", ...), found through the container's PID cache.
    /// </summary>
    public class MapContainer
    {
        public const string DefaultPIDPrefix = "P";

        readonly List<MapPoint> _Points = new List<MapPoint>();
        readonly List<MapLink> _Links = new List<MapLink>();
        readonly Dictionary<string, MapPoint> _PIDCache = new Dictionary<string, MapPoint>(StringComparer.OrdinalIgnoreCase);

        public MapContainer()
        {
            AreaList = new ObservableCollection<MapArea>();
        }

        public event EventHandler<MapPointEventArgs> PointActionCompleted;

        public event EventHandler<MapLinkEventArgs> MapLinkActionCompleted;

        public ObservableCollection<MapArea> AreaList { get; private set; }

        public int GetNextMapAreaIndex()
        {
            return AreaList.Count == 0 ? 0 : AreaList.Max(a => a.MapAreaIndex) + 1;
        }

        public void AddMapArea(MapArea area)
        {
            if (area == null)
                throw new ArgumentNullException("area");
            area.Container = this;
            AreaList.Add(area);
        }

        /// <summary>Adds a new area over the image (named with the default prefix and its number).</summary>
        public bool AddMapArea(IDataReference imageSource, out MapArea area)
        {
            int index = GetNextMapAreaIndex();
            area = new MapArea { MapAreaIndex = index, ImageSource = imageSource, Name = string.Format(CultureInfo.InvariantCulture, "{0} {1}", MapArea.MapAreaDefaultPrefix, index) };
            AddMapArea(area);
            return true;
        }

        /// <summary>Removes the area with its points, the points of other areas linked to them, and their links.</summary>
        public void RemoveMapArea(MapArea area)
        {
            var points = GetAreaPoints(area).ToArray();
            var associated = points.SelectMany(p => p.Links).Select(l => l.StartPoint.MapAreaIndex == area.MapAreaIndex ? l.EndPoint : l.StartPoint)
                .Where(p => p.MapAreaIndex != area.MapAreaIndex).Distinct().ToArray();
            foreach (var point in points.Concat(associated))
                RemovePoint(point, null, null);
            AreaList.Remove(area);
            area.Container = null;
        }

        public IEnumerable<MapPoint> GetAreaPoints(MapArea area)
        {
            return area == null ? Enumerable.Empty<MapPoint>() : _Points.Where(p => p.MapAreaIndex == area.MapAreaIndex).ToArray();
        }

        public IEnumerable<MapPoint> GetAllPoints()
        {
            return _Points.ToArray();
        }

        public void AddPoint(MapPoint point, MapArea area, object userState)
        {
            if (point == null)
                throw new ArgumentNullException("point");
            if (area != null)
                point.MapAreaIndex = area.MapAreaIndex;
            if (string.IsNullOrEmpty(point.PID))
            {
                int number = 1;
                while (_PIDCache.ContainsKey(DefaultPIDPrefix + number.ToString(CultureInfo.InvariantCulture)))
                    number++;
                point.PID = DefaultPIDPrefix + number.ToString(CultureInfo.InvariantCulture);
            }
            _Points.Add(point);
            _PIDCache[point.PID] = point;
            OnAreaPointsChanged(point);
            PointActionCompleted?.Invoke(this, new MapPointEventArgs(point, MapContainerAction.Added, userState));
        }

        /// <summary>Removes the point and the links that end at it.</summary>
        public void RemovePoint(MapPoint point, MapArea area, object userState)
        {
            if (point == null)
                return;
            foreach (var link in point.Links.ToArray())
                RemoveMapLink(link, userState);
            if (_Points.Remove(point))
            {
                RefreshPIDCache(point.PID);
                OnAreaPointsChanged(point);
                PointActionCompleted?.Invoke(this, new MapPointEventArgs(point, MapContainerAction.Removed, userState));
            }
        }

        /// <summary>Tells the point's area that its points changed.</summary>
        void OnAreaPointsChanged(MapPoint point)
        {
            var area = AreaList.FirstOrDefault(a => a.MapAreaIndex == point.MapAreaIndex);
            if (area != null)
                area.OnPropertyChanged("Points");
        }

        /// <summary>Takes a PID's point again (after a point's PID was changed or the point removed).</summary>
        public void RefreshPIDCache(string pid)
        {
            foreach (var stale in _PIDCache.Where(e => !_Points.Contains(e.Value) || !string.Equals(e.Value.PID, e.Key, StringComparison.OrdinalIgnoreCase)).ToArray())
                _PIDCache.Remove(stale.Key);
            var point = pid == null ? null : _Points.FirstOrDefault(p => string.Equals(p.PID, pid, StringComparison.OrdinalIgnoreCase));
            if (point != null)
                _PIDCache[pid] = point;
        }

        public void AddMapLink(MapLink link)
        {
            AddMapLink(link, null);
        }

        public void AddMapLink(MapLink link, object userState)
        {
            if (link == null || link.StartPoint == null || link.EndPoint == null)
                throw new ArgumentException("A link needs its two points.", "link");
            _Links.Add(link);
            link.StartPoint.Links.Add(link);
            link.EndPoint.Links.Add(link);
            MapLinkActionCompleted?.Invoke(this, new MapLinkEventArgs(link, MapContainerAction.Added, userState));
        }

        /// <summary>Links the two points (once: an existing link between them is kept).</summary>
        public void AddMapLink(MapPoint start, MapPoint end, RouteDirection direction, object userState)
        {
            if (GetMapLinks(start, end).Any())
                return;
            AddMapLink(new MapLink { StartPoint = start, EndPoint = end, Direction = direction }, userState);
        }

        public void RemoveMapLink(MapLink link)
        {
            RemoveMapLink(link, null);
        }

        public void RemoveMapLink(MapLink link, object userState)
        {
            if (link == null || !_Links.Remove(link))
                return;
            link.StartPoint.Links.Remove(link);
            link.EndPoint.Links.Remove(link);
            MapLinkActionCompleted?.Invoke(this, new MapLinkEventArgs(link, MapContainerAction.Removed, userState));
        }

        public void RemoveMapLink(MapPoint start, MapPoint end, object userState)
        {
            foreach (var link in GetMapLinks(start, end))
                RemoveMapLink(link, userState);
        }

        /// <summary>The links between the two points, either way round.</summary>
        public IEnumerable<MapLink> GetMapLinks(MapPoint a, MapPoint b)
        {
            return _Links.Where(l => (l.StartPoint == a && l.EndPoint == b) || (l.StartPoint == b && l.EndPoint == a)).ToArray();
        }

        public IEnumerable<MapLink> GetMapLinks()
        {
            return _Links.ToArray();
        }

        /// <summary>The links between points of different areas.</summary>
        public IEnumerable<MapLink> GetCrossMapAreaLinks()
        {
            return _Links.Where(l => l.StartPoint.MapAreaIndex != l.EndPoint.MapAreaIndex).ToArray();
        }

        public void Close()
        {
            foreach (var area in AreaList)
                area.Close();
            PointActionCompleted = null;
            MapLinkActionCompleted = null;
        }
    }

    /// <summary>
    /// A map definition (.mmap): its container saved as XML and loaded back. Area images are written as "source:path"
    /// and read back through the data sources of the loading designer's services (IDataSourceProvider).
    /// </summary>
    public class WayfindingMapFile
    {
        static readonly ValueReferenceConverter _ReferenceConverter = new ValueReferenceConverter();
        XElement _Loaded;

        WayfindingMapFile()
        {
        }

        public string Location { get; set; }

        public string ModifiedBy { get; set; }

        /// <summary>The container the file is read into (Build) or was made from.</summary>
        public MapContainer RouteMapContainer { get; set; }

        public IServiceProvider Services { get; private set; }

        public static WayfindingMapFile CreateNew(MapContainer container)
        {
            return new WayfindingMapFile { RouteMapContainer = container };
        }

        public static WayfindingMapFile Load(string xml, IServiceProvider services)
        {
            return Load(XElement.Parse(xml), services);
        }

        public static WayfindingMapFile Load(XElement root, IServiceProvider services)
        {
            if (root == null || root.Name.LocalName != "WayfindingMap")
                throw new PresentationLoadException("This is not a map definition.");
            return new WayfindingMapFile { _Loaded = root, Services = services, ModifiedBy = (string)root.Attribute("ModifiedBy") };
        }

        /// <summary>Reads the loaded definition into RouteMapContainer: its areas, their points (with their ids) and the links.</summary>
        public void Build()
        {
            if (_Loaded == null || RouteMapContainer == null)
                return;
            var container = RouteMapContainer;
            var sources = Services == null ? null : Services.GetService(typeof(IDataSourceProvider)) as IDataSourceProvider;
            var byId = new Dictionary<Guid, MapPoint>();
            foreach (var areaElement in _Loaded.Elements("MapArea"))
            {
                var area = new MapArea
                {
                    MapAreaIndex = (int)areaElement.Attribute("Index"),
                    Name = (string)areaElement.Attribute("Name"),
                    Width = (double)areaElement.Attribute("Width"),
                    Height = (double)areaElement.Attribute("Height"),
                };
                var image = (string)areaElement.Attribute("ImageSource");
                if (image != null)
                {
                    var reference = (IDataReference)_ReferenceConverter.ConvertFrom(null, CultureInfo.InvariantCulture, image);
                    area.ImageSource = sources == null ? reference : sources.ResolveReference(reference);
                }
                container.AddMapArea(area);
                foreach (var p in areaElement.Elements("MapPoint"))
                {
                    var point = new MapPoint(Point.Parse((string)p.Attribute("Coordinates")), (MapPointType)Enum.Parse(typeof(MapPointType), (string)p.Attribute("Type")))
                    {
                        Id = (Guid)p.Attribute("Id"),
                        Status = (RouteStatus)Enum.Parse(typeof(RouteStatus), (string)p.Attribute("Status")),
                        ShowInDirectory = (bool)p.Attribute("ShowInDirectory"),
                        IsLocked = (bool)p.Attribute("IsLocked"),
                    };
                    // The texts a point has (an absent one keeps its default).
                    foreach (var text in new[] { MapPoint.PIDProperty, MapPoint.NameProperty, MapPoint.TagsProperty })
                    {
                        var attribute = p.Attribute(text.Name);
                        if (attribute != null)
                            point.SetValue(text, attribute.Value);
                    }
                    byId[point.Id] = point;
                    container.AddPoint(point, area, null);
                }
            }
            foreach (var l in _Loaded.Elements("MapLink"))
            {
                var link = MapLink.LoadFromXML(l);
                MapPoint start, end;
                if (!byId.TryGetValue(link.StartId, out start) || !byId.TryGetValue(link.EndId, out end))
                    continue;
                link.StartPoint = start;
                link.EndPoint = end;
                container.AddMapLink(link, null);
            }
            _Loaded = null;
        }

        XElement ToXml()
        {
            var container = RouteMapContainer ?? new MapContainer();
            var root = new XElement("WayfindingMap", new XAttribute("Version", 1));
            if (ModifiedBy != null)
                root.SetAttributeValue("ModifiedBy", ModifiedBy);
            foreach (var area in container.AreaList)
            {
                var areaElement = new XElement("MapArea", new XAttribute("Index", area.MapAreaIndex), new XAttribute("Name", area.Name ?? string.Empty),
                    new XAttribute("Width", area.Width), new XAttribute("Height", area.Height));
                if (area.ImageSource != null)
                    areaElement.SetAttributeValue("ImageSource", _ReferenceConverter.ConvertTo(null, CultureInfo.InvariantCulture, area.ImageSource, typeof(string)));
                foreach (var point in container.GetAreaPoints(area))
                {
                    var p = new XElement("MapPoint", new XAttribute("Id", point.Id), new XAttribute("Coordinates", point.Coordinates.ToString(CultureInfo.InvariantCulture)),
                        new XAttribute("Type", point.Type), new XAttribute("Status", point.Status), new XAttribute("ShowInDirectory", point.ShowInDirectory),
                        new XAttribute("IsLocked", point.IsLocked));
                    if (point.PID != null) p.SetAttributeValue("PID", point.PID);
                    if (point.Name != null) p.SetAttributeValue("Name", point.Name);
                    if (point.Tags != null) p.SetAttributeValue("Tags", point.Tags);
                    areaElement.Add(p);
                }
                root.Add(areaElement);
            }
            foreach (var link in container.GetMapLinks())
                root.Add(link.ToXML());
            return root;
        }

        public string Save()
        {
            return ToXml().ToString();
        }

        /// <summary>Writes the definition to the writer and flushes it.</summary>
        public void Save(XmlWriter writer)
        {
            if (writer == null)
                throw new ArgumentNullException("writer");
            ToXml().Save(writer);
            writer.Flush();
        }
    }

    /// <summary>The shortest route between two points along the links that are open in the way they are walked.</summary>
    public class MapPathCalculator
    {
        readonly MapContainer _Container;
        List<MapLink> _Links = new List<MapLink>();

        public MapPathCalculator(MapContainer container)
        {
            if (container == null)
                throw new ArgumentNullException("container");
            _Container = container;
            Reload();
            Path = new List<MapPoint>();
        }

        /// <summary>The points of the last route found, start first.</summary>
        public List<MapPoint> Path { get; private set; }

        /// <summary>Takes the container's links again (after the map changed).</summary>
        public void Reload()
        {
            _Links = _Container.GetMapLinks().ToList();
        }

        /// <summary>Finds the route (in Path), over the links the restriction allows (all when null). False when there is none.</summary>
        public bool GetShortestPath(MapPoint start, MapPoint end, Predicate<IGraphEdge<MapPoint>> restriction)
        {
            Path = new List<MapPoint>();
            if (start == null || end == null)
                return false;
            var distance = new Dictionary<MapPoint, double> { { start, 0d } };
            var previous = new Dictionary<MapPoint, MapPoint>();
            var open = new HashSet<MapPoint> { start };
            var done = new HashSet<MapPoint>();
            while (open.Count > 0)
            {
                var current = open.OrderBy(p => distance[p]).First();
                open.Remove(current);
                if (current == end)
                    break;
                done.Add(current);
                foreach (var link in _Links)
                {
                    bool forward = link.StartPoint == current;
                    if (!forward && link.EndPoint != current)
                        continue;
                    var next = forward ? link.EndPoint : link.StartPoint;
                    if (done.Contains(next) || !link.CanWalk(forward) || next.Status == RouteStatus.Disabled)
                        continue;
                    if (restriction != null && !restriction(link))
                        continue;
                    double cost = distance[current] + link.Cost(forward);
                    double known;
                    if (!distance.TryGetValue(next, out known) || cost < known)
                    {
                        distance[next] = cost;
                        previous[next] = current;
                        open.Add(next);
                    }
                }
            }
            if (!distance.ContainsKey(end))
                return false;
            for (var point = end; point != null; point = previous.ContainsKey(point) ? previous[point] : null)
                Path.Insert(0, point);
            return true;
        }
    }
}
