/*
 * Keeps the horizontal and vertical guide lines of a design surface and answers where a dragged
 * point should snap, either to a guide line or to a grid division. AddGuideLine, DeleteGuideLine
 * and GuidesFromString fill and empty the two guide lists, which the color, locked and visible
 * setters then restyle through GuideSetup. The MaxWidth and MaxHeight setters keep guides inside
 * the surface, and when the surface flips between landscape and portrait the guides swap axes.
 * GridSize and MinorTicks feed RefreshSnapSettings, which sets the grid step that the two snap
 * queries use. IsModifiedChanged is raised for user adds, for every delete and for any move of a
 * registered guide.
 */
namespace Daltemex.Presentation
{
    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using System.Linq;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Media;
    using System.Xml.Linq;

    using Daltemex.Presentation.Design;
    using Daltemex.Presentation.Zones.Resources;

    public class ZoneSnapManager
    {
        /// <summary>
        /// Static, so one threshold is shared by every instance; the static constructor sets it to
        /// 12. The snap tests use a strict less-than against it, and the grid tests also use it as
        /// the tolerance past MaxWidth or MaxHeight.
        /// </summary>
        public static double SnapProximity { get; set; }

        /// <summary>
        /// Lower bound for GridSize, and the smallest tick size passed to
        /// GridLinesVisual.GetMinorTicks when minor ticks are on.
        /// </summary>
        private const int SmallestMinorTick = 25;

        private Brush _GuidesColor = Brushes.Green;

        private bool _GuidesVisible = true;

        /// <summary>
        /// Raised when the modification state changes.
        /// </summary>
        public event EventHandler IsModifiedChanged;

        private enum AspectOrientation
        {
            UnKnown,
            Landscape,
            Portrait
        }

        /// <summary>
        /// Starts as UnKnown, the enum's default value, so the first MaxWidth assignment only
        /// records the aspect and does not move or clip any guide.
        /// </summary>
        private AspectOrientation _CurrentOrientation;

        private bool _GuidesLocked;

        /// <summary>
        /// Null until the first horizontal guide is added or the orientation is switched; every
        /// reader checks for null first.
        /// </summary>
        private List<GuideLine> _HorizontalGuideLines;

        private double _MajorSpacing;

        private double _MaxHeight;

        private double _MaxWidth;

        private bool _MinorTicks;

        /// <summary>
        /// Used only to take guides that fall outside the surface off the visual tree in
        /// ChecAllGuideLineDimensions.
        /// </summary>
        private UIElementCollection _ParentCollection;

        /// <summary>
        /// The grid step the snap queries actually use. RefreshSnapSettings derives it from
        /// _MajorSpacing, or from the minor ticks when MinorTicks is set.
        /// </summary>
        private double _Spacing;

        private List<GuideLine> _VerticalGuideLines;

        public double GridSize
        {
            get
            {
                return _MajorSpacing;
            }
            set
            {
                // Values below the minimum are raised to it. For example, 10 becomes 25 and 150
                // stays 150. The refresh then keeps _Spacing in step with the new value.
                _MajorSpacing = (value < SmallestMinorTick) ? SmallestMinorTick : value;
                RefreshSnapSettings();
            }
        }

        /// <summary>
        /// Grid snapping needs both this and SnapToGrid; guide snapping ignores both of them.
        /// </summary>
        public bool GridVisible
        {
            get;
            set;
        }

        public Brush GuidesColor
        {
            get
            {
                return _GuidesColor;
            }
            set
            {
                _GuidesColor = value;
                // Restyles only the guides that already exist. Guides created later by
                // GuidesFromString take the color and lock state at creation, but they start
                // hidden.
                GuideSetup(_GuidesVisible, _GuidesLocked, value);
            }
        }

        public bool GuidesLocked
        {
            get
            {
                return _GuidesLocked;
            }
            set
            {
                _GuidesLocked = value;
                GuideSetup(_GuidesVisible, value, _GuidesColor);
            }
        }

        public bool GuidesVisible
        {
            get
            {
                return _GuidesVisible;
            }

            set
            {
                _GuidesVisible = value;
                GuideSetup(value, _GuidesLocked, _GuidesColor);
            }
        }

        public List<GuideLine> HorizontalGuideLines
        {
            get
            {
                return _HorizontalGuideLines;
            }
        }

        public double horizontalSnapPosition
        {
            get;
            set;
        }

        /// <summary>
        /// Reflects SnapToGrid alone; guide-line snapping is not taken into account.
        /// </summary>
        public bool IsSnapping
        {
            get
            {
                return SnapToGrid;
            }
        }

        public double MaxHeight
        {
            get
            {
                return _MaxHeight;
            }
            set
            {
                _MaxHeight = value;
                // This setter clips and resizes guides but does not re-evaluate the orientation.
                // Only the MaxWidth setter does that, so when both change, set the height first,
                // as the constructor does.
                ChecAllGuideLineDimensions();
            }
        }

        public double MaxWidth
        {
            get
            {
                return _MaxWidth;
            }
            set
            {
                _MaxWidth = value;
                // Three cases: on the first assignment the aspect is only recorded. When the
                // aspect changes, for example 1280x720 becoming 720x1280, the guides swap axes and
                // are not clipped. Otherwise out-of-range guides are removed and the rest are
                // resized.
                if (_CurrentOrientation == AspectOrientation.UnKnown)
                {
                    _CurrentOrientation = GetCurrentAspect(_MaxWidth, _MaxHeight);
                    return;
                }
                else if (_CurrentOrientation != GetCurrentAspect(_MaxWidth, _MaxHeight))
                {
                    SwitchOrientationOfGuides();
                }
                else
                {
                    ChecAllGuideLineDimensions();
                }
                _CurrentOrientation = GetCurrentAspect(_MaxWidth, _MaxHeight);
            }
        }

        public bool MinorTicks
        {
            get
            {
                return _MinorTicks;
            }
            set
            {
                _MinorTicks = value;
                RefreshSnapSettings();
            }
        }

        public bool SnapToGrid
        {
            get;
            set;
        }

        public bool SnapToZone
        {
            get;
            set;
        }

        public List<GuideLine> VerticalGuideLines
        {
            get
            {
                return _VerticalGuideLines;
            }
        }

        static ZoneSnapManager()
        {
            SnapProximity = 12;
        }

        /// <summary>
        /// _MajorSpacing is assigned directly, so the minimum in GridSize is not applied here.
        /// Height is set before width so that the first MaxWidth assignment sees both values when
        /// it records the orientation. The guide lists stay null.
        /// </summary>
        public ZoneSnapManager(UIElementCollection parent, double width, double height)
        {
            _ParentCollection = parent;
            _MajorSpacing = 100;
            MaxHeight = height;
            MaxWidth = width;
            RefreshSnapSettings();
        }

        /// <summary>
        /// The user flag decides whether IsModifiedChanged is raised. Guides loaded by
        /// GuidesFromString pass false, so loading does not mark the document as modified.
        /// </summary>
        public void AddGuideLine(GuideLine guide, bool user)
        {
            if (guide.IsVertical)
            {
                if (_VerticalGuideLines == null)
                {
                    _VerticalGuideLines = new List<GuideLine>();
                }
                // An item already held by the list is ignored. This also keeps PositionChanged
                // from being subscribed twice for the same guide.
                if (!_VerticalGuideLines.Contains(guide))
                {
                    _VerticalGuideLines.Add(guide);

                    if (user && IsModifiedChanged != null)
                    {
                        IsModifiedChanged(this, new EventArgs());
                    }

                    guide.PositionChanged += GuideOnPositionChanged;
                }
            }
            else
            {
                if (_HorizontalGuideLines == null)
                {
                    _HorizontalGuideLines = new List<GuideLine>();
                }
                if (!_HorizontalGuideLines.Contains(guide))
                {
                    _HorizontalGuideLines.Add(guide);

                    if (user && IsModifiedChanged != null)
                    {
                        IsModifiedChanged(this, new EventArgs());
                    }

                    guide.PositionChanged += GuideOnPositionChanged;
                }
            }
        }

        /// <summary>
        /// Returns the signed offset from the guide to the nearest other guide on its own axis. For
        /// example, a vertical guide at X=100 with others at 130 and 90 gives -10. The guide itself
        /// is skipped through Equals.
        /// </summary>
        public double ClosestGuideLine(GuideLine guide)
        {
            // Sentinel value that is returned when no other guide is found.
            double distance = Int32.MaxValue;
            double calcDistance;
            if (guide.IsVertical && _VerticalGuideLines != null)
            {
                foreach (GuideLine check in _VerticalGuideLines)
                {
                    if (!guide.Equals(check))
                    {
                        calcDistance = (check.X - guide.X);
                        if (Math.Abs(calcDistance) < Math.Abs(distance))
                        {
                            distance = calcDistance;
                        }
                    }
                }
            }
            else if (_HorizontalGuideLines != null)
            {
                foreach (GuideLine check in _HorizontalGuideLines)
                {
                    if (!guide.Equals(check))
                    {
                        calcDistance = (check.Y - guide.Y);
                        if (Math.Abs(calcDistance) < Math.Abs(distance))
                        {
                            distance = calcDistance;
                        }
                    }
                }
            }
            return distance;
        }

        /// <summary>
        /// Removes a <see cref="GuideLine"/> from the <see cref="ZoneSnapManager"/>.
        /// </summary>
        /// <param name="guide">The <see cref="GuideLine"/> to remove.</param>
        public void DeleteGuideLine(GuideLine guide)
        {
            if (guide.IsVertical)
            {
                if (_VerticalGuideLines != null && _VerticalGuideLines.Contains(guide))
                {
                    _VerticalGuideLines.Remove(guide);
                }
            }
            else
            {
                if (_HorizontalGuideLines != null && _HorizontalGuideLines.Contains(guide))
                {
                    _HorizontalGuideLines.Remove(guide);
                }
            }

            // Unsubscribes and disposes the guide even when it was not in either list, and
            // IsModifiedChanged is raised on every call.
            guide.PositionChanged -= GuideOnPositionChanged;
            guide.CleanupAndDisposeGuide();

            if (IsModifiedChanged != null)
            {
                IsModifiedChanged(this, new EventArgs());
            }
        }

        /// <summary>
        /// Writes a "locations" element with all horizontal entries first, then all vertical ones.
        /// This is the format GuidesFromString reads.
        /// </summary>
        public string GuidesAsString()
        {
            XElement xml = new XElement("locations");

            // The data has to be written seperately for
            // horizontal and vertical guide lines.
            if (_HorizontalGuideLines != null && _HorizontalGuideLines.Count > 0)
            {
                foreach (GuideLine guide in _HorizontalGuideLines)
                {
                    // Guides at negative positions are not saved.
                    if (guide.Y >= 0)
                    {
                        xml.Add(new XElement("horiz", new XAttribute("Y", guide.Y)));
                    }
                }
            }
            if (_VerticalGuideLines != null && _VerticalGuideLines.Count > 0)
            {
                foreach (GuideLine guide in _VerticalGuideLines)
                {
                    if (guide.X >= 0)
                    {
                        xml.Add(new XElement("vert", new XAttribute("X", guide.X)));
                    }
                }
            }
            if (xml.HasElements)
            {
                return xml.ToString();
            }
            // An empty string means there are no guides to save; GuidesFromString returns false
            // for it without changing anything.
            return String.Empty;
        }

        /// <summary>
        /// Sets up guide lines from an XML string.
        /// </summary>
        /// <remarks>
        /// Possible format is:
        /// <locations>
        /// <horiz Y="10"/>
        /// <horiz Y="248"/>
        /// <horiz Y="300"/>
        /// <vert X="31"/>
        /// <vert X="41"/>
        /// <vert X="116"/>
        /// <vert X="198"/>
        /// <vert X="281"/>
        /// <vert X="366"/>
        /// <vert X="450"/>
        /// <vert X="532"/>
        /// <vert X="617"/>
        /// <vert X="700"/>
        /// <vert X="783"/>
        /// <vert X="867"/>
        /// <vert X="950"/>
        /// <vert X="1001"/>
        /// <vert X="1038"/>
        /// <vert X="1116"/>
        /// <vert X="1200"/>
        /// <vert X="1280"/>
        /// </locations>
        /// </remarks>
        /// <param name="xmlData">The XML describing the guide lines.</param>
        /// <returns><b>true</b> if the XML was read, otherwise <b>false</b>.</returns>
        public bool GuidesFromString(string xmlData)
        {
            if (String.IsNullOrEmpty(xmlData))
            {
                return false;
            }

            try
            {
                XElement xml = XElement.Parse(xmlData);
                // A root element with no children gives false even though it parsed.
                if (xml != null && xml.HasElements)
                {
                    foreach (XElement node in xml.Elements())
                    {
                        if (node.Name.LocalName.Equals("vert", StringComparison.OrdinalIgnoreCase))
                        {
                            // Every attribute on the element becomes a guide; its name is not
                            // checked, so an attribute named Y on a vert element still sets X.
                            foreach (XAttribute att in node.Attributes())
                            {
                                double locationX = 0;
                                // Values that are not numbers, or are negative, are skipped.
                                if (Double.TryParse(att.Value, NumberStyles.Float, CultureInfo.InvariantCulture, out locationX) && locationX >= 0)
                                {
                                    // Loaded guides start hidden and are not user additions.
                                    // Guides that are already present are kept, so loading adds to
                                    // the current set instead of replacing it.
                                    GuideLine guide = new GuideLine(true, _GuidesColor, _GuidesLocked, locationX, 0, _MaxWidth, _MaxHeight);
                                    guide.Visibility = Visibility.Hidden;
                                    AddGuideLine(guide, false);
                                }
                            }
                        }
                        else if (node.Name.LocalName.Equals("horiz", StringComparison.OrdinalIgnoreCase))
                        {
                            foreach (XAttribute att in node.Attributes())
                            {
                                double locationY = 0;
                                if (Double.TryParse(att.Value, NumberStyles.Float, CultureInfo.InvariantCulture, out locationY) && locationY >= 0)
                                {
                                    GuideLine guide = new GuideLine(false, _GuidesColor, _GuidesLocked, 0, locationY, _MaxWidth, _MaxHeight);
                                    guide.Visibility = Visibility.Hidden;
                                    AddGuideLine(guide, false);
                                }
                            }
                        }
                    }
                    // Returns true whenever the root element has children, even if none of them
                    // produced a guide.
                    return true;
                }
            }
            catch (Exception)
            {
            }
            // Reached for empty roots and for any exception during parsing or adding, which the
            // empty catch block swallows.
            return false;
        }

        /// <summary>
        /// Sets the out value to the Y to snap to, or leaves it at point.Y, and returns whether any
        /// snap applies. Guides are tried first; the grid can then override them or reject the
        /// result.
        /// </summary>
        public bool IsSnapToHorizontalLineAvailable(Point point, out double horizontalSnapPosition)
        {
            bool validLine = false;
            horizontalSnapPosition = point.Y;

            double guideLineDistance = 0;

            if (this.GuidesVisible && _HorizontalGuideLines != null)
            {
                // Takes the first guide in list order that is within range, not necessarily the
                // nearest one.
                foreach (GuideLine guideLine in _HorizontalGuideLines)
                {
                    // The snap target is the guide's Y minus 2, and that shifted value is also
                    // what gets reported.
                    double distance = guideLine.Y - 2 - point.Y;
                    double LineDistance = Math.Abs(distance);
                    if (LineDistance < SnapProximity)
                    {
                        guideLineDistance = LineDistance;
                        horizontalSnapPosition = guideLine.Y - 2;
                        validLine = true;
                        break;
                    }
                }
            }
            if (this.GridVisible && SnapToGrid && point.Y > -SnapProximity)
            {
                // Truncation runs toward zero. With _Spacing 100 and Y=195: division 100,
                // LowerDistance 95, nextDivision 200, distance 5, so the point snaps to 200. With
                // Y=-5 the division is 0 and LowerDistance is -5, so it snaps to 0.
                double division = Math.Truncate(point.Y / _Spacing) * _Spacing;
                double LowerDistance = point.Y - division;
                double nextDivision = (Math.Truncate((point.Y / _Spacing)) + 1) * _Spacing;
                double nextDividionDistance = nextDivision - point.Y;

                // Rejects divisions past the bottom edge plus the tolerance, and this overrides a
                // guide match found above. For example, with MaxHeight 600, Y=610 gives division
                // 600, which is not past the edge, and LowerDistance 10 snaps to 600.
                if (division > _MaxHeight + SnapProximity)
                {
                    return false;
                }
                else if (division > _MaxHeight)
                {
                    if (division - LowerDistance > _MaxHeight + SnapProximity)
                    {
                        return false;
                    }
                    else if (LowerDistance > SnapProximity)
                    {
                        return false;
                    }
                }

                // A guide wins only when it is strictly closer than both neighbouring grid
                // divisions.
                if (validLine && LowerDistance > guideLineDistance && nextDividionDistance > guideLineDistance)
                {
                    return true;
                }
                // The next division is tested before the lower one, so at equal distances the
                // point snaps forward.
                if (nextDividionDistance < SnapProximity)
                {
                    horizontalSnapPosition = nextDivision;
                    return true;
                }
                if (LowerDistance < SnapProximity)
                {
                    horizontalSnapPosition = division;
                    return true;
                }
            }
            // Reached when the grid is off or no division is within range; the result then depends
            // on the guide match alone.
            return validLine;
        }

        /// <summary>
        /// Mirrors the horizontal query on the X axis against the vertical guides and MaxWidth.
        /// Here the out parameter receives an X coordinate.
        /// </summary>
        public bool IsSnapToVerticalLineAvailable(Point point, out double horizontalSnapPosition)
        {
            bool validLine = false;
            horizontalSnapPosition = point.X;

            double guideLineDistance = 0;

            if (this.GuidesVisible && _VerticalGuideLines != null)
            {
                foreach (GuideLine guideLine in _VerticalGuideLines)
                {
                    double distance = guideLine.X - 2 - point.X;
                    double LineDistance = Math.Abs(distance);
                    if (LineDistance < SnapProximity)
                    {
                        guideLineDistance = LineDistance;
                        horizontalSnapPosition = guideLine.X - 2;
                        validLine = true;
                        break;
                    }
                }
            }
            if (this.GridVisible && SnapToGrid && point.X > -SnapProximity)
            {
                double division = Math.Truncate(point.X / _Spacing) * _Spacing;
                double LowerDistance = point.X - division;
                double nextDivision = (Math.Truncate((point.X / _Spacing)) + 1) * _Spacing;
                double nextDividionDistance = nextDivision - point.X;

                if (division > _MaxWidth + SnapProximity)
                {
                    return false;
                }
                else if (division > _MaxWidth)
                {
                    if (division - LowerDistance > _MaxWidth + SnapProximity)
                    {
                        return false;
                    }
                    else if (LowerDistance > SnapProximity)
                    {
                        return false;
                    }
                }

                if (validLine && LowerDistance > guideLineDistance && nextDividionDistance > guideLineDistance)
                {
                    return true;
                }
                if (nextDividionDistance < SnapProximity)
                {
                    horizontalSnapPosition = nextDivision;
                    return true;
                }
                if (LowerDistance < SnapProximity)
                {
                    horizontalSnapPosition = division;

                    return true;
                }
            }
            return validLine;
        }
        /// <summary>
        /// Removes guides that lie past the current edges from both the list and _ParentCollection,
        /// and stretches the guides that remain across the full surface. Removed guides keep their
        /// PositionChanged subscription and are not disposed.
        /// </summary>
        private void ChecAllGuideLineDimensions()
        {
            if (_HorizontalGuideLines != null)
            {
                int index = 0;
                // The index only advances when nothing is removed, because RemoveAt shifts the
                // next guide into the current slot.
                while (index < _HorizontalGuideLines.Count)
                {
                    GuideLine check = _HorizontalGuideLines[index];

                    if (check.Y > _MaxHeight)
                    {
                        if (_ParentCollection != null)
                        {
                            _ParentCollection.Remove(check);
                        }
                        _HorizontalGuideLines.RemoveAt(index);
                    }
                    else
                    {
                        check.Width = _MaxWidth;
                        index++;
                    }
                }
            }
            if (_VerticalGuideLines != null)
            {
                int index = 0;
                while (index < _VerticalGuideLines.Count)
                {
                    GuideLine check = _VerticalGuideLines[index];

                    if (check.X > _MaxWidth)
                    {
                        if (_ParentCollection != null)
                        {
                            _ParentCollection.Remove(check);
                        }
                        _VerticalGuideLines.RemoveAt(index);
                    }
                    else
                    {
                        check.Height = _MaxHeight;
                        index++;
                    }
                }
            }
        }

        /// <summary>
        /// A square surface counts as landscape. The parameters shadow the fields of the same
        /// names.
        /// </summary>
        private AspectOrientation GetCurrentAspect(double _MaxWidth, double _MaxHeight)
        {
            if (_MaxWidth >= _MaxHeight)
            {
                return AspectOrientation.Landscape;
            }
            else
            {
                return AspectOrientation.Portrait;
            }
        }

        /// <summary>
        /// Moving any registered guide counts as a modification of the document.
        /// </summary>
        private void GuideOnPositionChanged(object sender, EventArgs eventArgs)
        {
            if (IsModifiedChanged != null)
            {
                IsModifiedChanged(this, new EventArgs());
            }
        }

        /// <summary>
        /// Applies the same visibility, lock and color to every guide in both lists.
        /// </summary>
        private void GuideSetup(bool visible, bool locked, Brush color)
        {
            if (_HorizontalGuideLines != null)
            {
                foreach (GuideLine guide in _HorizontalGuideLines)
                {
                    guide.Visibility = (visible ? Visibility.Visible : Visibility.Hidden);
                    guide.Locked = locked;
                    guide.GuideLineColor = color;
                }
            }
            if (_VerticalGuideLines != null)
            {
                foreach (GuideLine guide in _VerticalGuideLines)
                {
                    guide.Visibility = (visible ? Visibility.Visible : Visibility.Hidden);
                    guide.Locked = locked;
                    guide.GuideLineColor = color;
                }
            }
        }

        private void RefreshSnapSettings()
        {
            if (!MinorTicks)
            {
                _Spacing = _MajorSpacing;
            }
            else
            {
                // With minor ticks on, the snap step follows GridLinesVisual's minor tick size,
                // computed from the major spacing with SmallestMinorTick as the floor.
                _Spacing = GridLinesVisual.GetMinorTicks(_MajorSpacing, SmallestMinorTick);
            }
        }

        /// <summary>
        /// Swaps the axes of all guides: a vertical guide at X=300 becomes a horizontal guide at
        /// Y=300 that spans _MaxWidth, and horizontal guides become vertical guides in the same
        /// way.
        /// </summary>
        private void SwitchOrientationOfGuides()
        {
            // Holds the former vertical guides, because the vertical list is cleared and refilled
            // with the former horizontal ones before the horizontal list can take them.
            List<GuideLine> tempVertical = new List<GuideLine>();
            if (_VerticalGuideLines == null)
            {
                _VerticalGuideLines = new List<GuideLine>();
            }
            if (_HorizontalGuideLines == null)
            {
                _HorizontalGuideLines = new List<GuideLine>();
            }
            foreach (GuideLine guide in _VerticalGuideLines)
            {
                guide.IsVertical = false;
                guide.Y = guide.X;
                guide.X = 0;
                double temp = guide.Width;
                guide.Width = _MaxWidth;
                guide.Height = temp;
                tempVertical.Add(guide);
            }
            _VerticalGuideLines.Clear();
            foreach (GuideLine guide in _HorizontalGuideLines)
            {
                guide.IsVertical = true;
                guide.X = guide.Y;
                guide.Y = 0;
                double temp = guide.Height;
                guide.Height = _MaxHeight;
                guide.Width = temp;
                _VerticalGuideLines.Add(guide);
            }
            _HorizontalGuideLines.Clear();
            foreach (GuideLine guide in tempVertical)
            {
                _HorizontalGuideLines.Add(guide);
            }
        }
    }
}
