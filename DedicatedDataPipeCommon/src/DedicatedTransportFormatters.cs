/*
 * Holds the delegates that compress, encrypt and reverse those steps for stream payloads, and
 * builds one packing function from them at construction.
 */
using System;
using System.IO;

namespace DedicatedDataPipeCommon
{
    public class DedicatedTransportFormatters:IDedicatedTransportFormatters
    {
        public Func<MemoryStream, MemoryStream> TransportPackerFunc { get; private set; }
        /// <summary>
        /// Not set by the constructor; like StringEncrypt and StringDecrypt, it stays null until
        /// assigned.
        /// </summary>
        public Func<bool> IsSendingEncrypted { get; set; }
        public Func<MemoryStream, MemoryStream> Compressor { get; set; }
        public Func<MemoryStream, MemoryStream> Decompressor { get; set; }
        public Func<MemoryStream, MemoryStream> Encryptor { get; set; }
        public Func<MemoryStream, MemoryStream> Decryptor { get; set; }
        public Func<string, string> StringEncrypt { get; set; }
        public Func<string, string> StringDecrypt { get; set; }

        /// <summary>
        /// A pass-through used in place of a step whose flag is off.
        /// </summary>
        private readonly Func<MemoryStream, MemoryStream> _identity = (s) => s;
        
        public DedicatedTransportFormatters(bool useEncryption, bool useCompression,
            Func<MemoryStream, MemoryStream> compressor, Func<MemoryStream, MemoryStream> encryptor, Func<MemoryStream, MemoryStream> decompressor, Func<MemoryStream, MemoryStream> decryptor)
        {
            this.Compressor = compressor;
            this.Encryptor = encryptor;
            this.Decompressor = decompressor;
            this.Decryptor = decryptor;

            // The flags choose the steps once, and the packer captures these locals, so assigning
            // Compressor or Encryptor later does not change it. Compression runs first: with both
            // flags on, packing s yields encryptor(compressor(s)), and with only encryption on it
            // yields encryptor(s).
            var compress = useCompression ? compressor : _identity;
            var encrypt = useEncryption ? encryptor : _identity;

            this.TransportPackerFunc = (s) => encrypt(compress(s));
        }
    }
}
