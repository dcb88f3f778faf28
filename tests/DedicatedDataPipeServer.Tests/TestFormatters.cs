/*
 * Supplies the pipe tests with working stream formatters: GZip for compression and AES with a
 * fixed key and IV for encryption, combined with both flags on, plus Base64-wrapped AES for
 * strings. Compress and Decompress return new streams, and Crypt reads the whole buffer of its
 * input.
 */
using System;
using System.IO;
using System.IO.Compression;
using System.Security.Cryptography;
using System.Text;
using DedicatedDataPipeCommon;

namespace DedicatedDataPipe.Tests
{
    /// <summary>
    /// The formatters a host would inject: GZip compression and AES encryption of streams,
    /// AES plus Base64 for the registration id.
    /// </summary>
    public static class TestFormatters
    {
        /// <summary>
        /// 32 ASCII characters give a 32-byte key, so AES runs with a 256-bit key; the 16-character
        /// IV matches AES's 16-byte block.
        /// </summary>
        private static readonly byte[] Key = Encoding.ASCII.GetBytes("0123456789abcdef0123456789abcdef");
        private static readonly byte[] IV = Encoding.ASCII.GetBytes("fedcba9876543210");

        public static IDedicatedTransportFormatters NewFormatters()
        {
            return new DedicatedTransportFormatters(true, true, Compress, s => Crypt(s, true), Decompress, s => Crypt(s, false))
            {
                IsSendingEncrypted = () => true,
                StringEncrypt = t => Convert.ToBase64String(Crypt(new MemoryStream(Encoding.UTF8.GetBytes(t)), true).ToArray()),
                StringDecrypt = t => Encoding.UTF8.GetString(Crypt(new MemoryStream(Convert.FromBase64String(t)), false).ToArray())
            };
        }

        public static MemoryStream Compress(MemoryStream s)
        {
            var result = new MemoryStream();
            // The GZip stream is disposed before returning so its final block is written into
            // result, and leaveOpen true keeps result usable; the input is rewound first, while
            // result comes back positioned at its end.
            using (var gzip = new GZipStream(result, CompressionMode.Compress, true)) { s.Position = 0; s.CopyTo(gzip); }
            return result;
        }

        public static MemoryStream Decompress(MemoryStream s)
        {
            var result = new MemoryStream();
            s.Position = 0;
            using (var gzip = new GZipStream(s, CompressionMode.Decompress, true)) { gzip.CopyTo(result); }
            return result;
        }

        public static MemoryStream Crypt(MemoryStream s, bool encrypt)
        {
            using (var aes = Aes.Create())
            {
                // With Aes.Create's default CBC mode and PKCS7 padding, encrypted output is the
                // input padded up to whole 16-byte blocks, so 5 bytes become 16.
                var transform = encrypt ? aes.CreateEncryptor(Key, IV) : aes.CreateDecryptor(Key, IV);
                // ToArray copies the whole buffer regardless of Position, so callers need not
                // rewind before Crypt.
                byte[] input = s.ToArray();
                return new MemoryStream(transform.TransformFinalBlock(input, 0, input.Length));
            }
        }
    }
}
