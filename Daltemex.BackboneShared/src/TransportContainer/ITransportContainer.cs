using System.IO;

namespace Daltemex.BackboneShared.TransportContainer
{
    /// <summary>
    /// The transport container is meant to encapsulate
    /// data that needs to be send to or from the server.
    /// </summary>
    public interface ITransportContainer
    {
        /// <summary>
        /// The factory used to generate data types.
        /// </summary>
        DedicatedFactory TelvidorDataTypeFactory { get; set; }

        /// <summary>
        /// A string representing the versio of the assembly.
        /// </summary>
        string Version { get; set; }

        /// <summary>
        /// A unique user ticket id for response calls.
        /// </summary>
        string ResponseTicket { get; set; }

        /// <summary>
        /// The type of data this container is meant to carry.
        /// </summary>
        DedicatedTransportDataType DataType { get; set; }

        /// <summary>
        /// Indicates if this transport container has been redirected. Currently only valid for result programs.
        /// </summary>
        bool IsRedirected { get; set; }

        /// <summary>
        /// The RID of the requestor. There are clients that do not wish to display there ridding on screen.
        /// </summary>
        string SourceRid { get; set; }

        /// <summary>
        /// Read the contents of a stream using a binary reader.
        /// </summary>
        /// <param name="reader">The binary reader used to read the stream.</param>
        void Read(BinaryReader reader);

        /// <summary>
        /// Write the contents of this container to a stream using a binary writer.
        /// </summary>
        /// <param name="writer">A binary writer.</param>
        void Write(BinaryWriter writer);
    }
}
