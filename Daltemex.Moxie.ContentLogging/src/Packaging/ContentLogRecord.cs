/*
 * Holds one content log's identity, file path, status, time added and its packaging and send
 * counters. The constructor checks its inputs so that a record never starts with a blank file
 * name, an empty GUID, a None status, a default date or negative counters. The seven-argument
 * constructor runs the six-argument one and then overwrites ContainerId, which otherwise stays
 * Guid.Empty.
 */
namespace Daltemex.Moxie.ContentLogging.Packaging
{
    using System;
    using Daltemex.Moxie.ContentLogging.Status;

    public class ContentLogRecord
    {
        /// <summary>
        /// Settable by any caller, unlike Guid and FileName, which are fixed after construction.
        /// </summary>
        public Guid ContainerId { get; set; }
        public Guid Guid { get;  private set; }
        public string FileName { get;  private set; }
        public ContentLogStatus Status { get; internal set; }
        public DateTime AddedDatetime { get; internal set; }
        public int NumberOfPackagings { get; internal set; }
        public int NumberOfSends { get; internal set; }

        public ContentLogRecord(Guid containerId, Guid value, string fileName, ContentLogStatus status, DateTime addedDateTime, int numberOfPackagings, int numberOfSends)
            : this(value, fileName, status, addedDateTime, numberOfPackagings, numberOfSends)
        {
            ContainerId = containerId;
        }

        public ContentLogRecord( Guid value, string fileName, ContentLogStatus status, DateTime addedDateTime, int numberOfPackagings, int numberOfSends )
        {
            if( fileName == null )
            {
                throw new ArgumentNullException( "fileName" );
            }

            if( string.IsNullOrWhiteSpace( fileName ) )
            {
                throw new ArgumentException( "filename cannot be blank." );
            }

            if( value == default(Guid) )
            {
                throw new ArgumentException( "guid cannot be a default guid" );
            }

            if( status == ContentLogStatus.None )
            {
                throw new ArgumentException( "contentlog status cannot be none" );
            }

            // default(DateTime) is DateTime.MinValue, the value of an unset date; zero is allowed
            // for both counters below.
            if( addedDateTime == default(DateTime) )
            {
                throw new ArgumentException( "added date time cannot be a default date time" );
            }

            if( numberOfPackagings < 0 )
            {
                throw new ArgumentException( "numberOfPackagings cannot be less than 0" );
            }

            if( numberOfSends < 0)
            {
                throw new ArgumentException( "numberOfSends cannot be less than 0" );
            }

            Guid = value;
            FileName = fileName;
            Status = status;
            AddedDatetime = addedDateTime;
            NumberOfPackagings = numberOfPackagings;
            NumberOfSends = numberOfSends;
            ContainerId = Guid.Empty;
        }

        /// <summary>
        /// Public way to change the status, since the Status setter is internal; unlike the
        /// constructor, it does not reject ContentLogStatus.None.
        /// </summary>
        public void SetStatus(ContentLogStatus status)
        {
            Status = status;
        }
    }
}
