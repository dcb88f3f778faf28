using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Globalization;
using System.Text;
using System.Windows;
using Daltemex.Controls.Dialogs.Properties;
using Infralution.Localization.Wpf;
using Daltemex.Data;

namespace Daltemex.Controls.Dialogs
{
    /// <summary>
    ///     Class that represents a single ReferenceItem.
    /// </summary>
    public class ReferenceItem : INotifyPropertyChanged
    {
        private event PropertyChangedEventHandler _propertyChanged;

        /// <summary>
        ///     The file extension of the referenced item.
        /// </summary>
        public string Extension { get; set; }

        /// <summary>
        ///     Does the user have permissions to view this fubarred reference
        /// </summary>
        public bool ViewPermissionDenied { get; set; }

        /// <summary>
        ///     Which direction does the reference point. Is this an item that is referencing or an item that is referenced
        /// </summary>
        public bool IsReferencedBy { get; private set; }

        /// <summary>
        ///     Flags whether the original dialog know that the item is missing.
        /// </summary>
        public bool ItemMissing { get; set; }

        /// <summary>
        ///     The un-parsed string that represented the original Locator. E.g. B|Eval|ALS
        /// </summary>
        public string Locator { get; private set; }

        /// <summary>
        ///     A more detailed parsed version of the locator string.  E.g. B|Eval|
        /// </summary>
        public string Location
        {
            get
            {
                return GetLocatorPath();
            }
        }

        /// <summary>
        ///     Any additional details that the unique dialog may want to be displayed.
        /// </summary>
        public string Details { get; private set; }

        /// <summary>
        ///     Cell Ranges for XLS codes.
        /// </summary>
        public string CellRange { get; set; }

        /// <summary>
        ///     Cell text  for XLS codes.
        /// </summary>
        public string FullText { get; private set; }

        /// <summary>
        ///     The type  of Locator.  This is one of Daltemex.Commond.Constants.ConstantType.  If not in one of these types a custom type can be given.
        /// </summary>
        public int LocatorType { get; private set; }

        /// <summary>
        ///     The name that we want to display for the locator type  .  E.g. VideoFile.  This is for any extended types over the ConstantTypes.
        /// </summary>
        public string LocatorTypeName { get; private set; }

        /// <summary>
        ///     A more friendly name for the locator.  This can be overriden for some custom types
        /// </summary>
        public string Name
        {
            get
            {
                return GetLocator();
            }
        }

        #region Thumbnail ImagePath

        /// <summary>
        ///     The image thumbnail path
        /// </summary>
        public string ThumbnailImagePath
        {
            get { return _thumbnailImagePath; }
            set
            {
                _thumbnailImagePath = value;
                OnPropertyChanged(nameof(ThumbnailImagePath));
            }
        }

        private string _thumbnailImagePath;

        #endregion

        /// <summary>
        ///     The locator of the Thumbnail.
        /// </summary>
        public string ThumbnailLocator { get; set; }

        #region To Be Deleted

        /// <summary>
        ///     Should we offer to take action against it.
        /// </summary>
        public bool ToBeDeleted
        {
            get { return _toBeDeleted; }
            set
            {
                _toBeDeleted = value;
                OnPropertyChanged(nameof(ToBeDeleted));
            }
        }

        private bool _toBeDeleted;

        #endregion

        /// <summary>
        ///     Video length information to be displayed in thumbnail ui
        /// </summary>
        public string PlaybackDurationInfo { get; set; }

        #region Thumbnail Data

        /// <summary>
        ///     The Thumbnail Data items to display on the hover thumbnail
        /// </summary>
        public ObservableCollection<string> ThumbnailData
        {
            get { return _thumbnailData; }
            set
            {
                _thumbnailData = value;
                OnPropertyChanged(nameof(ThumbnailData));
            }
        }

        private ObservableCollection<string> _thumbnailData;

        #endregion

        #region Item which has From path

        /// <summary>
        ///     The From item editor uses this to track the original item.
        /// </summary>
        public BackboneDataItem BackboneDataItem
        {
            get { return _backboneCurrentItem; }
            set { _backboneCurrentItem = value; }
        }

        private BackboneDataItem _backboneCurrentItem;

        #endregion

        /// <summary>
        ///     A list of other items that reference me This is shown in the datagrid with a +
        /// </summary>
        public List<ReferenceItem> ItemsThatReferenceMe { get; set; }

        /// <summary>
        ///     Setup a new reference item where locator is an un-parsed path
        /// </summary>
        public ReferenceItem(string locator, int idConstantType, bool isReferencedBy)
        {
            ToBeDeleted = false;
            Locator = locator;
            LocatorType = idConstantType;
            // The type name is computed once here, so LocatorType must already be set; later
            // changes to CellRange, ViewPermissionDenied or LocatorType do not refresh it.
            LocatorTypeName = GetLocatorTypeName();
            IsReferencedBy = isReferencedBy;
            ItemsThatReferenceMe = new List<ReferenceItem>();
            ThumbnailData = new ObservableCollection<string>();
        }

        /// <summary>
        ///     Setup a new reference item where locator is an un-parsed path
        /// </summary>
        public ReferenceItem(string locator, int idConstantType, bool isReferencedBy, string thumnailLocator, string extension)
        {
            ToBeDeleted = false;
            Locator = locator;
            LocatorType = idConstantType;
            LocatorTypeName = GetLocatorTypeName();
            IsReferencedBy = isReferencedBy;
            Extension = extension;
            ThumbnailLocator = thumnailLocator;
            ItemsThatReferenceMe = new List<ReferenceItem>();
            ThumbnailData = new ObservableCollection<string>();
        }

        /// <summary>
        ///     Setup a new reference item where locator is an un-parsed path
        ///     Also gives a parent it which allows us to put in the detail
        ///     Showing the location in Complex Item list
        /// </summary>
        public ReferenceItem(string locator, int idConstantType, bool isReferencedBy, string thumnailLocator, string extension, string details)
        {
            ToBeDeleted = false;
            Locator = locator;
            LocatorType = idConstantType;
            LocatorTypeName = GetLocatorTypeName();
            IsReferencedBy = isReferencedBy;
            Details = details;
            Extension = extension;
            ThumbnailLocator = thumnailLocator;
            ItemsThatReferenceMe = new List<ReferenceItem>();
            ThumbnailData = new ObservableCollection<string>();
        }

        /// <summary>
        ///     Setup a new reference item where locator is an un-parsed path
        /// </summary>
        public ReferenceItem(string locator, string cellRange, int idConstantType, bool isReferencedBy, string details)
        {
            CellRange = cellRange;
            ToBeDeleted = false;
            Locator = locator;
            LocatorType = idConstantType;
            LocatorTypeName = GetLocatorTypeName();
            IsReferencedBy = isReferencedBy;
            Details = details;
            ItemsThatReferenceMe = new List<ReferenceItem>();
            ThumbnailData = new ObservableCollection<string>();
        }

        /// <summary>
        ///     Setup a new reference item where locator is an un-parsed path
        /// </summary>
        public ReferenceItem(string locator, string cellRange, string cellText, int idConstantType, bool isReferencedBy, string details)
        {
            CellRange = cellRange;
            ToBeDeleted = false;
            Locator = locator;
            FullText = cellText;
            LocatorType = idConstantType;
            LocatorTypeName = GetLocatorTypeName();
            IsReferencedBy = isReferencedBy;
            Details = details;
            ItemsThatReferenceMe = new List<ReferenceItem>();
            ThumbnailData = new ObservableCollection<string>();
        }

        /// <summary>
        ///     Setup a new reference item where locator is an un-parsed path
        /// </summary>
        public ReferenceItem(string locator, int idConstantType, bool isReferencedBy, string thumnailLocator, string extension, bool missing,
            bool permissionDenied)
        {
            ViewPermissionDenied = permissionDenied;
            // When permission is denied the real locator is never stored, so Location and Name
            // cannot reveal where the item lives.
            Locator = permissionDenied ? Resources.InsufficientPermissionLocation : locator;
            ToBeDeleted = false;
            LocatorType = idConstantType;
            ItemMissing = missing;
            // ViewPermissionDenied is assigned first so that GetLocatorTypeName returns the
            // permission-denied text instead of asking the converter about a hidden item.
            LocatorTypeName = GetLocatorTypeName();
            IsReferencedBy = isReferencedBy;
            Extension = extension;
            ThumbnailLocator = thumnailLocator;
            ItemsThatReferenceMe = new List<ReferenceItem>();
            ThumbnailData = new ObservableCollection<string>();
        }

        /// <summary>
        ///     Default Locator without the /aaa/bbb/ccc/ part
        /// </summary>
        private string GetLocator()
        {
            // Name, Location and LocatorTypeName all short-circuit on denied permission, so no
            // parsing of the locator happens for these items.
            if (ViewPermissionDenied) return Resources.InsufficientPermissionName;

            if (!string.IsNullOrWhiteSpace(CellRange))
            {
                // Scene and live highlight items show only the cell range as their name, whatever
                // the locator holds.
                if (LocatorType == (int)ConstantType.SceneType || LocatorType == (int)ConstantType.LiveXLSHighlightType)
                {
                    return CellRange;
                }
                // With a cell range, the name is the last pipe segment followed by the range, e.g.
                // "B|Eval|ALS" with range "A1:B2" gives "ALS A1:B2". A locator without any pipe
                // yields an empty name.
                if (Locator.IndexOf("|", StringComparison.Ordinal) >= 0)
                {
                    return string.Format("{0} {1}", Locator.Substring(Locator.LastIndexOf("|", StringComparison.Ordinal) + 1), CellRange);
                }
                return string.Empty;
            }
            // Without a cell range, the name is the text after the last pipe, e.g. "B|Eval|ALS"
            // gives "ALS"; a trailing pipe gives an empty name.
            if (Locator.IndexOf("|", StringComparison.Ordinal) >= 0)
            {
                return Locator.Substring(Locator.LastIndexOf("|", StringComparison.Ordinal) + 1);
            }
            return string.Empty;
        }

        /// <summary>
        ///     Default Locator without the name (aaa.mp4)
        /// </summary>
        private string GetLocatorPath()
        {
            if (ViewPermissionDenied) return Resources.InsufficientPermissionLocation;

            if (!string.IsNullOrWhiteSpace(CellRange))
            {
                if (LocatorType == (int)ConstantType.LiveXLSHighlightType)
                {
                    // The presence check is for a pipe but the cut is at the last "!". A locator
                    // with a pipe and no "!" makes LastIndexOf return -1 and Substring throw.
                    if (Locator.IndexOf("|", StringComparison.Ordinal) >= 0)
                    {
                        return Locator.Substring(0, Locator.LastIndexOf("!", StringComparison.Ordinal));
                    }
                    return string.Empty;
                }
                // Other cell-range types show the whole un-parsed locator as their location.
                return Locator;
            }
            // Without a cell range, the location is everything before the last pipe, e.g.
            // "B|Eval|ALS" gives "B|Eval".
            if (Locator.IndexOf("|", StringComparison.Ordinal) >= 0)
            {
                return Locator.Substring(0, Locator.LastIndexOf("|", StringComparison.Ordinal));
            }
            return string.Empty;
        }

        private string GetLocatorTypeName()
        {
            if (ViewPermissionDenied) return Resources.InsufficientPermissionName;

            // The converter receives this whole item, so any state it reads must be assigned
            // before the constructor calls this method.
            var converter = new ReferenceTypeToTypeNameConverter();
            var returnValue = converter.Convert(this, typeof(string), null, CultureInfo.InvariantCulture);

            if (returnValue != null)
            {
                return returnValue.ToString();
            }
            return string.Empty;
        }

        /// <summary>
        ///     Assuming that someone has added a BackboneItem to this child, then we can update the thumnail information
        /// </summary>
        public void UpdateThumbnailItemInfo()
        {
            if (_backboneCurrentItem != null)
            {
                try
                {
                    var item = _backboneCurrentItem;
                    if (item != null)
                    {
                        // Labels are padded to 17 characters and followed by a tab so the values
                        // line up in the hover panel.
                        int padding = 17;
                        // The backing field is replaced directly rather than through the setter,
                        // so only the single notification at the end fires once all lines are
                        // built.
                        _thumbnailData = new ObservableCollection<string>();
                        _thumbnailData.Add(string.Format("{0} \t{1}", Resources.Name.PadRight(padding), item.Name));
                        // Each metadata line is added only when its key exists. A present key
                        // whose value has an unexpected type throws and is swallowed by the outer
                        // catch, which leaves the lines added so far and skips the change
                        // notification.
                        if (item.SystemMetadata.ContainsKey("ItemType")) _thumbnailData.Add(string.Format("{0} \t{1}", Resources.FileType.PadRight(padding), ((BackboneData)(item.SystemMetadata["ItemType"])).Value.ToString()));
                        if (item.SystemMetadata.ContainsKey("Extension")) _thumbnailData.Add(string.Format("{0} \t{1}", Resources.Extension.PadRight(padding), ((BackboneData)(item.SystemMetadata["Extension"])).Value));
                        if (item.SystemMetadata.ContainsKey("CreationDate")) _thumbnailData.Add(string.Format("{0} \t{1}", Resources.Created.PadRight(padding), DateFormatted(((DateTime)(item.SystemMetadata["CreationDate"]).Value).ToLocalTime())));
                        if (item.SystemMetadata.ContainsKey("LastWriteTime")) _thumbnailData.Add(string.Format("{0} \t{1}", Resources.LastModified.PadRight(padding), DateFormatted(((DateTime)(item.SystemMetadata["LastWriteTime"]).Value).ToLocalTime())));
                        if (item.SystemMetadata.ContainsKey("ModifiedBy"))
                        {
                            var value = ((string)(item.SystemMetadata["ModifiedBy"]).Value);
                            // A missing modifier name is skipped rather than shown as an empty
                            // value.
                            if (value != null)
                                _thumbnailData.Add(string.Format("{0} \t{1}", Resources.ModifiedBy.PadRight(padding), value));
                        }

                        // The group pattern inserts thousands separators, e.g. 1234567 becomes
                        // "1,234,567"; a size of zero renders as an empty number.
                        if (item.SystemMetadata.ContainsKey("FileSize")) _thumbnailData.Add(string.Format("{0} \t{1:###,###,###,###} {2}", Resources.Size.PadRight(padding), ((item.SystemMetadata["FileSize"]).Value), Resources.Bytes));
                        if (item.SystemMetadata.ContainsKey("Width") && item.SystemMetadata.ContainsKey("Height")) _thumbnailData.Add(string.Format("{0} \t{1} x {2} {3}",
                            Resources.Dimensions.PadRight(padding),
                            ((item.SystemMetadata["Width"]).Value).ToString(),
                            ((item.SystemMetadata["Height"]).Value).ToString(),
                            Resources.Pixels));
                        if (item.SystemMetadata.ContainsKey("LayoutDimensions")) _thumbnailData.Add(string.Format("{0} \t{1}", Resources.Dimensions.PadRight(padding), ((item.SystemMetadata["LayoutDimensions"]).Value).ToString()));
                        if (item.SystemMetadata.ContainsKey("FrameRate"))
                        {
                            string frameRate = ((item.SystemMetadata["FrameRate"]).Value).ToString();

                            decimal frameRateDecimal = 0;
                            // An unparsable frame rate leaves the value at zero, and the "###"
                            // format then shows it as blank.
                            decimal.TryParse(frameRate, out frameRateDecimal);
                            try
                            {
                                // The stored rate is divided by 1000 and rounded with banker's
                                // rounding, e.g. 29970 gives 29.97, which rounds to 30.
                                frameRateDecimal = Math.Round(frameRateDecimal / 1000, 0, MidpointRounding.ToEven);
                                _thumbnailData.Add(string.Format("{0} \t{1:###} {2}", Resources.FrameRate.PadRight(padding), frameRateDecimal, Resources.FramesPerSecond));
                            }
                            catch
                            {
                            }
                        }

                        if (item.SystemMetadata.ContainsKey("BitDepth")) _thumbnailData.Add(string.Format("{0} \t{1}", Resources.BitDepth.PadRight(padding), ((item.SystemMetadata["BitDepth"]).Value).ToString()));
                        // The duration is reset here so a previous value does not survive when the
                        // new item has no length.
                        PlaybackDurationInfo = string.Empty;

                        if (item.SystemMetadata.ContainsKey("VideoLength"))
                        {
                            string length = ((item.SystemMetadata["VideoLength"]).Value).ToString();
                            TimeSpan videoLen;
                            bool durationFormat = TimeSpan.TryParse(length, out videoLen);
                            if (durationFormat)
                            {
                                // The "hh" format drops whole days, e.g. 1.02:03:04 displays as
                                // "02:03:04".
                                PlaybackDurationInfo = videoLen.ToString(@"hh\:mm\:ss");
                            }
                            // An unparsable length still adds the line, with an empty value.
                            _thumbnailData.Add(string.Format("{0} \t{1}", Resources.VideoLength.PadRight(padding), PlaybackDurationInfo));
                        }

                        // When both lengths are present, the timeline length is the one left in
                        // PlaybackDurationInfo because it is assigned last.
                        if (item.SystemMetadata.ContainsKey("TimelineLength"))
                        {
                            string length = ((item.SystemMetadata["TimelineLength"]).Value).ToString();
                            TimeSpan timelineLength;
                            bool durationFormat = TimeSpan.TryParse(length, out timelineLength);
                            if (durationFormat)
                            {
                                PlaybackDurationInfo = timelineLength.ToString(@"hh\:mm\:ss");
                            }
                            _thumbnailData.Add(string.Format("{0} \t{1}", Resources.TimeLineLength.PadRight(padding), PlaybackDurationInfo));
                        }
                    }
                    OnPropertyChanged(nameof(ThumbnailData));
                }
                catch (Exception)
                {
                }
            }
        }

        public static string DateFormatted(DateTime date)
        {
            // Neutral cultures cannot supply date formats, so the current thread culture is used
            // for them instead.
            if (CultureManager.UICulture.IsNeutralCulture)
            {
                return date.ToString("G");
            }
            return (date.ToString("G", CultureManager.UICulture));
        }

        #region Property Changed Event Helper

        /// <summary>
        ///     Registers for PropertyChanged Events.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged
        {
            add { _propertyChanged += value; }
            remove { _propertyChanged -= value; }
        }

        /// <summary>
        ///     Notifies registered view models that a property has changed.
        /// </summary>
        /// <param name="propertyName"> The name of the property that has changed. </param>
        private void OnPropertyChanged(string propertyName)
        {
            // Copying the handler first avoids a race if the last subscriber detaches between the
            // null check and the call.
            var handler = this._propertyChanged;
            if (handler != null)
                handler(this, new PropertyChangedEventArgs(propertyName));
            
        }
        #endregion
    }
}
