/*
 * Holds the names of the backbone data items that carry data pipe settings; DataPipeSettings
 * compares each item's Name with these strings, exactly and case-sensitively, to pick the property
 * it fills.
 */
namespace Daltemex.SystemManager.DataPipeSetting
{
    public class DataPipeConstant
    {
        public const string PrimaryAddressDataItemName = "Primary Address";
        public const string PrimaryPortDataItemName = "Primary Port";
        public const string ClientIdentifierDataItemName = "Client Identifier";
        public const string ConnectionTypeDataItemName = "Connection Type";
        public const string SecondaryAddressDataItemName = "Secondary Address";
        public const string SecondaryPortDataItemName = "Secondary Port";
        public const string UseSecondaryDataItemName = "Use Secondary";
        public const string UseDataPipe3DataItemName = "Use DataPipe 3";
        public const string ClientCertificateDataItemName = "Client Certificate";
    }
}
