using System;
using Daltemex.Data;

namespace Daltemex.SystemManager.DataPipeSetting
{
    /// <summary>
    /// The settings as the options page binds them: each reads and writes its data item (flags as True/False, the
    /// connection type as "Secure" or "Open"); a setting whose item is missing reads empty and is not written.
    /// </summary>
    public partial class DataPipeSettings
    {
        public const string SecureConnectionType = "Secure";
        public const string OpenConnectionType = "Open";

        public bool UseDataPipe
        {
            get { return Flag(DataItemUseDP3); }
            // bool.ToString stores "True" or "False", which Flag parses back.
            set { Write(DataItemUseDP3, value.ToString(), "UseDataPipe"); }
        }

        public bool UseSecuredDataPipe
        {
            // Any stored text other than "Secure" (compared in any case) reads as not secured,
            // including empty. Writing stores exactly "Secure" or "Open".
            get { return string.Equals(Text(DataItemConnectionType), SecureConnectionType, StringComparison.OrdinalIgnoreCase); }
            set { Write(DataItemConnectionType, value ? SecureConnectionType : OpenConnectionType, "UseSecuredDataPipe"); }
        }

        public string ClientIdentifier
        {
            get { return Text(DataItemClientIdentifier); }
            set { Write(DataItemClientIdentifier, value, "ClientIdentifier"); }
        }

        public string PrimaryAddress
        {
            get { return Text(DataItemPrimaryAddress); }
            set { Write(DataItemPrimaryAddress, value, "PrimaryAddress"); }
        }

        public string PrimaryPort
        {
            get { return Text(DataItemPrimaryPort); }
            set { Write(DataItemPrimaryPort, value, "PrimaryPort"); }
        }

        public bool UseSecondary
        {
            get { return Flag(DataItemUseSecondary); }
            set { Write(DataItemUseSecondary, value.ToString(), "UseSecondary"); }
        }

        public string SecondaryAddress
        {
            get { return Text(DataItemSecondaryAddress); }
            set { Write(DataItemSecondaryAddress, value, "SecondaryAddress"); }
        }

        public string SecondaryPort
        {
            get { return Text(DataItemSecondaryPort); }
            set { Write(DataItemSecondaryPort, value, "SecondaryPort"); }
        }

        private static string Text(BackboneDataItem item)
        {
            // A missing item and a null value both read as an empty string, never null.
            return item == null || item.Value == null ? string.Empty : item.Value.ToString();
        }

        private static bool Flag(BackboneDataItem item)
        {
            bool value;
            // Empty or unparsable text reads as false. bool.TryParse accepts "true" or "false" in
            // any case.
            return bool.TryParse(Text(item), out value) && value;
        }

        private void Write(BackboneDataItem item, string value, string propertyName)
        {
            if (item != null)
            {
                // Null is stored as empty. PropertyChanged is raised only when the item exists, so
                // a setting without an item changes nothing and notifies no one.
                item.Value = value ?? string.Empty;
                OnPropertyChanged(propertyName);
            }
        }
    }
}
