/*
 * Read-only view of the payload delegates; IsSendingEncrypted is the one member callers can also
 * replace through it.
 */
using System;
using System.IO;

namespace DedicatedDataPipeCommon
{
    public interface IDedicatedTransportFormatters
    {
        /// <summary>
        /// Packs an outgoing stream with the steps chosen when the implementation was built.
        /// </summary>
        Func<MemoryStream, MemoryStream> TransportPackerFunc { get; }
        Func<bool> IsSendingEncrypted { get; set; }
        Func<MemoryStream, MemoryStream> Compressor { get; }
        Func<MemoryStream, MemoryStream> Decompressor { get; }
        Func<MemoryStream, MemoryStream> Encryptor { get; }
        Func<MemoryStream, MemoryStream> Decryptor { get; }
        Func<string, string> StringEncrypt { get; }
        Func<string, string> StringDecrypt { get; }
    }
}
