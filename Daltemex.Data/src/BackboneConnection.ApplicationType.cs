using System;

namespace Daltemex.Data
{
    public partial class BackboneConnection
    {
        /// <summary>The system metadata field of an application's folder that holds the application's kind (a Guid).</summary>
        public const string ApplicationTypeMetadataName = "ApplicationType";

        /// <summary>
        /// Marks the folder of this connection's application with the Guid its local server was started with, which the
        /// modules compare to tell players, script engines and services apart.
        /// </summary>
        private void MarkApplicationType(BackboneDataFolder folder)
        {
            var applicationGuid = LocalServer.ApplicationGuid;
            MetaDataField field;
            if (applicationGuid == Guid.Empty
                || (folder.SystemMetadata.TryGetValue(ApplicationTypeMetadataName, out field) && Equals(field.Value, applicationGuid)))
            {
                return;
            }
            folder.SystemMetadata[ApplicationTypeMetadataName] = new MetaDataField(ApplicationTypeMetadataName, applicationGuid, BackboneDataType.GuidDataType);
        }
    }
}
