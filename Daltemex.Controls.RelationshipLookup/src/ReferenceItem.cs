/*
 * Wraps one reference entry for display in a bound UI. The entry is built from a locator string, a
 * type code and a direction flag. Name and Location are computed on every read by splitting
 * Locator at its last "|", so they always match it. Only ThumbnailImagePath raises
 * PropertyChanged, so a thumbnail assigned later reaches bindings.
 */
using System;
using System.ComponentModel;
using Daltemex.Controls;
using Daltemex.Data.Model;

namespace Daltemex.Controls.RelationshipLookup
{
    public class ReferenceItem : INotifyPropertyChanged
    {

        private string _thumbnailImagePath;
        public event PropertyChangedEventHandler PropertyChanged;
        public string Extension { get; set; }
        public bool HasViewPermission { get; set; }
        public bool IsReferencedBy { get; private set; }
        public bool ItemMissing { get; set; }

        /// <summary>
        /// Text before the last "|": for "a|b|c" this is "a|b". A locator with no "|" gives an
        /// empty string.
        /// </summary>
        public string Location
        {
            get
            {
                return GetLocatorPath();
            }
        }

        public string Locator { get;private set; }
        public int LocatorType { get; private set; }


        /// <summary>
        /// Text after the last "|": for "a|b|c" this is "c". It is empty when there is no "|" or
        /// the locator ends with one.
        /// </summary>
        public string Name
        {
            get
            {
                return GetLocator();
            }
        }


        public string ThumbnailImagePath
        {
            get
            {
                return _thumbnailImagePath;
            }

            set
            {
                _thumbnailImagePath = value;
                OnPropertyChanged("ThumbnailImagePath");
            }
        }
        public string ThumbnailLocator { get; set; }


        /// <summary>
        /// Extension and ThumbnailLocator stay null with this overload.
        /// </summary>
        public ReferenceItem(string locator, int idConstantType,bool isReferencedBy)
        {
            Locator = locator;
            LocatorType = idConstantType;
            IsReferencedBy = isReferencedBy;
        }
        public ReferenceItem(string locator, int idConstantType, bool isReferencedBy,string thumnailLocator, string extension)
        {
            Locator = locator;
            LocatorType = idConstantType;
            IsReferencedBy = isReferencedBy;
            Extension = extension;
            ThumbnailLocator = thumnailLocator;
        }

        private string GetLocator()
        {
            // Reading Name or Location needs a non-null Locator, since IndexOf is called on it
            // directly.
            if (Locator.IndexOf("|") >= 0)
            {
                return Locator.Substring(Locator.LastIndexOf("|") + 1);
            }
            else
            {
                return string.Empty;
            }
        }

        private string GetLocatorPath()
        {
            if (Locator.IndexOf("|") >= 0)
            {
                return Locator.Substring(0, Locator.LastIndexOf("|"));
            }
            else
            {
                return string.Empty;
            }
        }

        // Create the OnPropertyChanged method to raise the event
        private void OnPropertyChanged(string propertyName)
        {
            // The local copy keeps a handler removed after the null check from causing a null
            // invocation.
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }
}
