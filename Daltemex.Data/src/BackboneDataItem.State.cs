using System;
using Daltemex.Common;

namespace Daltemex.Data
{
    /// <summary>How the value the tool holds stands to the data server's: none, the same, or another.</summary>
    public enum ValueSet
    {
        Null,
        Normal,
        Differs
    }

    public partial class BackboneDataItem
    {
        private bool _IsValueLatest = true;

        /// <summary>Raised when IsValueLatest changes.</summary>
        public event EventHandler IsValueLatestChanged;

        /// <summary>
        /// "1" once the item's file is stored on the data server (loaded from it or sent to it), "0" when sending it
        /// failed; null before either.
        /// </summary>
        public string FileIsOnDataServer { get; set; }

        /// <summary>
        /// Whether the value held is the data server's latest: false after the server answered IsLatest with another
        /// value, true again once its value arrives.
        /// </summary>
        public bool IsValueLatest
        {
            get { return _IsValueLatest; }
            internal set
            {
                if (_IsValueLatest != value)
                {
                    _IsValueLatest = value;
                    IsValueLatestChanged?.Invoke(this, EventArgs.Empty);
                    OnPropertyChanged("IsServerValueSet");
                }
            }
        }

        public ValueSet IsServerValueSet
        {
            get { return Value == null ? ValueSet.Null : IsValueLatest ? ValueSet.Normal : ValueSet.Differs; }
        }

        public bool IsFileSubscribed
        {
            get { return IsSubscribedToFile; }
        }
    }

    public partial class PointerResolvedEventArgs
    {
        /// <summary>True when the target is there but the user may not read it.</summary>
        public bool UserHasNoReadAccess
        {
            get { return Data != null && (Data.AccessAttributes & AccessAttributes.Read) != AccessAttributes.Read; }
        }
    }
}
