// Stand-in for the layout engine's wayfinding map model (Daltemex.Presentation.Wayfinding.Data), as the Map Builder (017)
// calls it: a map container holds map areas (floors, each over a background image), the points placed on them and the
// links between points (within an area, or across areas for lifts and stairs); the container tells each addition and
// removal; a map file saves the container as XML and loads it back; the path calculator finds the shortest route along
// the open links in their directions (Dijkstra over the links' costs).
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Xml.Linq;

namespace Daltemex.Presentation.Wayfinding.Data
{
    /// <summary>A point of a map: where it is, its kind, its name and tags, and whether routes may pass it.</summary>
    public class MapPoint : DependencyObject
    {
        public static readonly DependencyProperty CoordinatesProperty = PropertyManager.Register<Point>("Coordinates", typeof(MapPoint));
        public static readonly DependencyProperty PIDProperty = PropertyManager.Register<string>("PID", typeof(MapPoint));
        public static readonly DependencyProperty TypeProperty = PropertyManager.Register<MapPointType>("Type", typeof(MapPoint));
        public static readonly DependencyProperty NameProperty = PropertyManager.Register<string>("Name", typeof(MapPoint));
        public static readonly DependencyProperty StatusProperty = PropertyManager.Register<RouteStatus>("Status", typeof(MapPoint), RouteStatus.Enabled);
        public static readonly DependencyProperty TagsProperty = PropertyManager.Register<string>("Tags", typeof(MapPoint));
        public static readonly DependencyProperty ShowInDirectoryProperty = PropertyManager.Register<bool>("ShowInDirectory", typeof(MapPoint));
        public static readonly DependencyProperty IsLockedProperty = PropertyManager.Register<bool>("IsLocked", typeof(MapPoint));

        static int _NextId;

        public MapPoint()
        {
            Id = System.Threading.Interlocked.Increment(ref _NextId);
            Arches = new List<MapPoint>();
        }

        public MapPoint(Point position, MapPointType type) : this()
        {
            Coordinates = position;
            Type = type;
        }

        /// <summary>The point's number in this session (the thumbs and links name points by it).</summary>
        public int Id { get; internal set; }

        public int MapAreaIndex { get; set; }

        public Point Coordinates { get { return (Point)GetValue(CoordinatesProperty); } set { SetValue(CoordinatesProperty, value); } }

        public double X { get { return Coordinates.X; } }

        public double Y { get { return Coordinates.Y; } }

        public string PID { get { return (string)GetValue(PIDProperty); } set { SetValue(PIDProperty, value); } }

        public MapPointType Type { get { return (MapPointType)GetValue(TypeProperty); } set { SetValue(TypeProperty, value); } }

        public string Name { get { return (string)GetValue(NameProperty); } set { SetValue(NameProperty, value); } }

        public RouteStatus Status { get { return (RouteStatus)GetValue(StatusProperty); } set { SetValue(StatusProperty, value); } }

        public string Tags { get { return (string)GetValue(TagsProperty); } set { SetValue(TagsProperty, value); } }

        public bool ShowInDirectory { get { return (bool)GetValue(ShowInDirectoryProperty); } set { SetValue(ShowInDirectoryProperty, value); } }

        public bool IsLocked { get { return (bool)GetValue(IsLockedProperty); } set { SetValue(IsLockedProperty, value); } }

        /// <summary>The points this one is linked to.</summary>
        public List<MapPoint> Arches { get; private set; }

        public bool IsLinked { get { return Arches.Count > 0; } }

        /// <summary>Linked to a point of another area.</summary>
        public bool IsCrossLinked { get { return Arches.Any(a => a.MapAreaIndex != MapAreaIndex); } }

        public bool IsModified { get; set; }

        public override string ToString()
        {
            return Name ?? PID ?? Id.ToString(CultureInfo.InvariantCulture);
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
        public static readonly DependencyProperty DirectionProperty = PropertyManager.Register<RouteDirection>("Direction", typeof(MapLink));
        public static readonly DependencyProperty StatusProperty = PropertyManager.Register<RouteStatus>("Status", typeof(MapLink), RouteStatus.Enabled);

        public MapLink()
        {
            DirectCost = double.NaN;
            ReverseCost = double.NaN;
        }

        public MapPoint StartPoint { get; set; }

        public MapPoint EndPoint { get; set; }

        public int StartId { get { return StartPoint == null ? 0 : StartPoint.Id; } }

        public int EndId { get { return EndPoint == null ? 0 : EndPoint.Id; } }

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
            if (StartPoint == null || EndPoint == null || StartPoint.MapAreaIndex != EndPoint.MapAreaIndex)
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

        /// <summary>The XML a link is copied as (points by id).</summary>
        public string ToXML()
        {
            return new XElement("MapLink", new XAttribute("Start", StartId), new XAttribute("End", EndId),
                new XAttribute("Direction", Direction), new XAttribute("Status", Status)).ToString();
        }

        /// <summary>A link read from ToXML's text (its points are known by id only, in StartPoint/EndPoint with those ids); null when unreadable.</summary>
        public static MapLink LoadFromXML(string xml)
        {
            try
            {
                var element = XElement.Parse(xml);
                return new MapLink
                {
                    StartPoint = new MapPoint { Id = (int)element.Attribute("Start") },
                    EndPoint = new MapPoint { Id = (int)element.Attribute("End") },
                    Direction = (RouteDirection)Enum.Parse(typeof(RouteDirection), (string)element.Attribute("Direction")),
                    Status = (RouteStatus)Enum.Parse(typeof(RouteStatus), (string)element.Attribute("Status")),
                };
            }
            catch (Exception e) when (e is System.Xml.XmlException || e is ArgumentException || e is FormatException || e is NullReferenceException)
            {
                return null;
            }
        }
    }

    /// <summary>Points grouped together (moved and selected as one).</summary>
    public class MapPointGroup
    {
        public MapPointGroup()
        {
            Children = new ObservableCollection<MapPoint>();
        }

        public ObservableCollection<MapPoint> Children { get; private set; }
    }

    /// <summary>An area of the map (a floor): its name, size and background image, and its number in the container.</summary>
    public class MapArea : INotifyPropertyChanged
    {
        public const string MapAreaDefaultPrefix = "Map Area ";

        string _Name;
        string _ImageSource;
        double _Width = 1024;
        double _Height = 768;
        internal MapContainer Container;

        public event PropertyChangedEventHandler PropertyChanged;

        public int MapAreaIndex { get; set; }

        public string Name { get { return _Name; } set { _Name = value; OnPropertyChanged("Name"); } }

        /// <summary>The background image (a data-server locator or a file path).</summary>
        public string ImageSource { get { return _ImageSource; } set { _ImageSource = value; OnPropertyChanged("ImageSource"); } }

        public double Width { get { return _Width; } set { _Width = value; OnPropertyChanged("Width"); } }

        public double Height { get { return _Height; } set { _Height = value; OnPropertyChanged("Height"); } }

        public IEnumerable<MapPoint> Points
        {
            get { return Container == null ? Enumerable.Empty<MapPoint>() : Container.GetAreaPoints(this); }
        }

        /// <summary>The links between points of this area.</summary>
        public IEnumerable<MapLink> GetMapLinks()
        {
            return Container == null ? Enumerable.Empty<MapLink>() : Container.Links.Where(l => l.StartPoint.MapAreaIndex == MapAreaIndex && l.EndPoint.MapAreaIndex == MapAreaIndex).ToArray();
        }

        public void Close()
        {
            PropertyChanged = null;
        }

        void OnPropertyChanged(string name)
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

    /// <summary>The map: its areas, their points and the links; each addition and removal is told (with the caller's state).</summary>
    public class MapContainer
    {
        readonly List<MapPoint> _Points = new List<MapPoint>();
        readonly List<MapLink> _Links = new List<MapLink>();

        public MapContainer()
        {
            AreaList = new ObservableCollection<MapArea>();
        }

        public event EventHandler<MapPointEventArgs> PointActionCompleted;

        public event EventHandler<MapLinkEventArgs> MapLinkActionCompleted;

        public ObservableCollection<MapArea> AreaList { get; private set; }

        internal IEnumerable<MapLink> Links { get { return _Links; } }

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
        public bool AddMapArea(string imageSource, out MapArea area)
        {
            int index = GetNextMapAreaIndex();
            area = new MapArea { MapAreaIndex = index, ImageSource = imageSource, Name = MapArea.MapAreaDefaultPrefix + (index + 1).ToString(CultureInfo.InvariantCulture) };
            AddMapArea(area);
            return true;
        }

        /// <summary>Removes the area with its points and their links.</summary>
        public void RemoveMapArea(MapArea area)
        {
            foreach (var point in GetAreaPoints(area).ToArray())
                RemovePoint(point, area, null);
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
            _Points.Add(point);
            PointActionCompleted?.Invoke(this, new MapPointEventArgs(point, MapContainerAction.Added, userState));
        }

        /// <summary>Removes the point and the links that end at it.</summary>
        public void RemovePoint(MapPoint point, MapArea area, object userState)
        {
            foreach (var link in _Links.Where(l => l.StartPoint == point || l.EndPoint == point).ToArray())
                RemoveMapLink(link, userState);
            if (_Points.Remove(point))
                PointActionCompleted?.Invoke(this, new MapPointEventArgs(point, MapContainerAction.Removed, userState));
        }

        public void AddMapLink(MapLink link)
        {
            AddMapLink(link, null);
        }

        public void AddMapLink(MapLink link, object userState)
        {
            if (link == null || link.StartPoint == null || link.EndPoint == null)
                throw new ArgumentException("A link needs its two points.", "link");
            // A link read by id is bound to the container's points.
            link.StartPoint = _Points.FirstOrDefault(p => p.Id == link.StartPoint.Id) ?? link.StartPoint;
            link.EndPoint = _Points.FirstOrDefault(p => p.Id == link.EndPoint.Id) ?? link.EndPoint;
            _Links.Add(link);
            link.StartPoint.Arches.Add(link.EndPoint);
            link.EndPoint.Arches.Add(link.StartPoint);
            MapLinkActionCompleted?.Invoke(this, new MapLinkEventArgs(link, MapContainerAction.Added, userState));
        }

        /// <summary>Links the two points (once: an existing link between them is kept).</summary>
        public MapLink AddMapLink(MapPoint start, MapPoint end, RouteDirection direction, object userState)
        {
            var existing = GetMapLinks(start, end).FirstOrDefault();
            if (existing != null)
                return existing;
            var link = new MapLink { StartPoint = start, EndPoint = end, Direction = direction };
            AddMapLink(link, userState);
            return link;
        }

        public void RemoveMapLink(MapLink link)
        {
            RemoveMapLink(link, null);
        }

        public void RemoveMapLink(MapLink link, object userState)
        {
            if (link == null || !_Links.Remove(link))
                return;
            link.StartPoint.Arches.Remove(link.EndPoint);
            link.EndPoint.Arches.Remove(link.StartPoint);
            MapLinkActionCompleted?.Invoke(this, new MapLinkEventArgs(link, MapContainerAction.Removed, userState));
        }

        public void RemoveMapLink(MapPoint start, MapPoint end, object userState)
        {
            foreach (var link in GetMapLinks(start, end).ToArray())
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

    /// <summary>A map definition (.mmap): its container saved as XML and loaded back.</summary>
    public class WayfindingMapFile
    {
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
                throw new Daltemex.Presentation.Data.PresentationLoadException("This is not a map definition.");
            return new WayfindingMapFile { _Loaded = root, Services = services, ModifiedBy = (string)root.Attribute("ModifiedBy") };
        }

        /// <summary>Reads the loaded definition into RouteMapContainer (its areas, points with their ids, and links).</summary>
        public void Build()
        {
            if (_Loaded == null || RouteMapContainer == null)
                return;
            var container = RouteMapContainer;
            var byId = new Dictionary<int, MapPoint>();
            foreach (var areaElement in _Loaded.Elements("MapArea"))
            {
                var area = new MapArea
                {
                    MapAreaIndex = (int)areaElement.Attribute("Index"),
                    Name = (string)areaElement.Attribute("Name"),
                    ImageSource = (string)areaElement.Attribute("ImageSource"),
                    Width = (double)areaElement.Attribute("Width"),
                    Height = (double)areaElement.Attribute("Height"),
                };
                container.AddMapArea(area);
                foreach (var p in areaElement.Elements("MapPoint"))
                {
                    var point = new MapPoint(Point.Parse((string)p.Attribute("Coordinates")), (MapPointType)Enum.Parse(typeof(MapPointType), (string)p.Attribute("Type")))
                    {
                        PID = (string)p.Attribute("PID"),
                        Name = (string)p.Attribute("Name"),
                        Tags = (string)p.Attribute("Tags"),
                        Status = (RouteStatus)Enum.Parse(typeof(RouteStatus), (string)p.Attribute("Status")),
                        ShowInDirectory = (bool)p.Attribute("ShowInDirectory"),
                        IsLocked = (bool)p.Attribute("IsLocked"),
                    };
                    byId[(int)p.Attribute("Id")] = point;
                    container.AddPoint(point, area, null);
                }
            }
            foreach (var l in _Loaded.Elements("MapLink"))
            {
                MapPoint start, end;
                if (!byId.TryGetValue((int)l.Attribute("Start"), out start) || !byId.TryGetValue((int)l.Attribute("End"), out end))
                    continue;
                container.AddMapLink(new MapLink
                {
                    StartPoint = start,
                    EndPoint = end,
                    Direction = (RouteDirection)Enum.Parse(typeof(RouteDirection), (string)l.Attribute("Direction")),
                    Status = (RouteStatus)Enum.Parse(typeof(RouteStatus), (string)l.Attribute("Status")),
                    DirectCost = (double?)l.Attribute("DirectCost") ?? double.NaN,
                    ReverseCost = (double?)l.Attribute("ReverseCost") ?? double.NaN,
                }, null);
            }
            _Loaded = null;
        }

        public string Save()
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
                    areaElement.SetAttributeValue("ImageSource", area.ImageSource);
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
            {
                var l = new XElement("MapLink", new XAttribute("Start", link.StartId), new XAttribute("End", link.EndId),
                    new XAttribute("Direction", link.Direction), new XAttribute("Status", link.Status));
                if (!double.IsNaN(link.DirectCost)) l.SetAttributeValue("DirectCost", link.DirectCost);
                if (!double.IsNaN(link.ReverseCost)) l.SetAttributeValue("ReverseCost", link.ReverseCost);
                root.Add(l);
            }
            return root.ToString();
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
