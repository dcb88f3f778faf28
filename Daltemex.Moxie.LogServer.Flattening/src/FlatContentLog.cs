using System;

namespace Daltemex.Moxie.LogServer.Flattening
{
    /// <summary>
    /// Defines a flat representation of the primary LogServer <see cref="ContentLogging.ContentLog" /> object. This object is
    /// used as a model for serializing a <see cref="ContentLogging.ContentLog" /> object to flat tables, such as a database or delimited files.
    /// </summary>
    public class FlatContentLog : IFlatContentLog
    {
        /// <summary>
        /// Gets or sets the unique ID that represents a specific <see cref="ContentLogging.ContentLog" />
        /// </summary>
        public Guid Guid { get; set; }

        /// <summary>
        /// Gets or sets the date and time the specific <see cref="ContentLogging.ContentLog" /> occurred.
        /// </summary>
        public DateTime IncidentDateTime { get; set; }

        /// <summary>
        /// Gets or sets the date and time the <see cref="ContentLogging.ContentLog" /> was logged, submitted to a
        /// logger.
        /// </summary>
        public DateTime? LoggedDateTime { get; set; }

        /// <summary>
        /// Gets or sets the date and time the operation, represented by the associated <see cref="ContentLogging.ContentLog" /> started.
        /// </summary>
        public DateTime? StartDateTime { get; set; }

        /// <summary>
        /// Gets or sets the End Time of the associated <see cref="ContentLogging.ContentLog" /> instance.
        /// </summary>
        public DateTime? EndDateTime { get; set; }

        /// <summary>
        /// Gets or sets the duration of the operation associated with the <see cref="ContentLogging.ContentLog" />.
        /// </summary>
        public TimeSpan? Duration { get; set; }

        /// <summary>
        /// Gets or sets the name of the Forest to which the source of the <see cref="ContentLogging.ContentLog" /> belongs.
        /// </summary>
        public String Forest { get; set; }

        /// <summary>
        /// Gets or sets the name of the Domain to which the source of the <see cref="ContentLogging.ContentLog" /> belongs.
        /// </summary>
        public String Domain { get; set; }

        /// <summary>
        /// Gets or sets the name of the computer on which the source of the <see cref="ContentLogging.ContentLog" /> was executing.
        /// </summary>
        public String ComputerName { get; set; }

        /// <summary>
        /// Gets or sets the name of the application from which the <see cref="ContentLogging.ContentLog" /> was generated.
        /// </summary>
        public String ApplicationName { get; set; }

        /// <summary>
        /// Gets or sets the name of the application instance from which the <see cref="ContentLogging.ContentLog" /> was generated.
        /// </summary>
        public String ApplicationInstanceName { get; set; }

        /// <summary>
        /// Gets or sets the name of the user for whom the source of the <see cref="ContentLogging.ContentLog" /> was executing, 
        /// when it was generated.
        /// </summary>
        public String LoggedUserName { get; set; }

        /// <summary>
        /// Gets or sets a cryptographic hash generated from components of the source that are deemed to uniquely identify the 
        /// source.
        /// </summary>
        public Byte[] SourceHash { get; set; }

        /// <summary>
        /// Gets or sets the log type from a source <see cref="IContentLog" />
        /// </summary>
        public String LogType { get; set; }
        
        /// <summary>
        /// Gets the string of the source <see cref="IContentLog.DynamicValues" />. This value is the XML representation of the dynamic values.
        /// </summary>
        public String DynamicValueXml { get; set; }

        /// <summary>
        /// Gets the hash of the XML generated from the source <see cref="IContentLog.DynamicValues" />.
        /// </summary>
        public Byte[] DynamicValueHash { get; set; }

        /// <summary>
        /// Gets the string of the source <see cref="IContentLog.ApplicationMetadata" />. This value is the XML representation of the application metadata.
        /// </summary>
        public String ApplicationMetaDataXml { get; set; }

        /// <summary>
        /// Gets the hash of the XML generated from the source <see cref="IContentLog.ApplicationMetadata" />.
        /// </summary>
        public Byte[] ApplicationMetaDataHash { get; set; }

        /// <summary>
        /// Gets the string of the source <see cref="IContentLog.Metadata" />. This value is the XML representation of the item metadata.
        /// </summary>
        public String ItemMetaDataXml { get; set; }

        /// <summary>
        /// Gets the hash of the XML generated from the source <see cref="IContentLog.Metadata" />.
        /// </summary>
        public Byte[] ItemMetaDataHash { get; set; }
    }
}
