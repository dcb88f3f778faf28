/*
 * Tests the Secure helpers that encrypt and decrypt strings and files with a SecureString
 * passphrase, and checks that DecryptSecure returns text that is not cipher text unchanged.
 */
using System.IO;
using System.Security;
using System.Security.Cryptography;
using Daltemex.Common;
using Xunit;

namespace Daltemex.Tests
{
    public class SecureTests
    {
        /// <summary>
        /// Builds a new read-only SecureString on each call; decryption uses a separate instance,
        /// so a match depends on the characters rather than on the object.
        /// </summary>
        private static SecureString Phrase(string text)
        {
            var phrase = new SecureString();
            foreach (var c in text) phrase.AppendChar(c);
            phrase.MakeReadOnly();
            return phrase;
        }

        [Fact]
        public void String_is_encrypted_and_decrypted_with_the_same_phrase()
        {
            var cipher = Secure.EncryptSecure("player password", Phrase("phrase-1"));

            Assert.NotEqual("player password", cipher);
            Assert.Equal("player password", Secure.DecryptSecure(cipher, Phrase("phrase-1")));
        }

        [Fact]
        public void File_is_encrypted_and_decrypted_with_the_same_phrase()
        {
            using (var folder = new TempFolder())
            {
                File.WriteAllText(folder.File("plain.txt"), "schedule content");

                Secure.EncryptSecure(folder.File("plain.txt"), folder.File("cipher.bin"), Phrase("phrase-2"));
                // Decrypts cipher.bin into back.txt with the same phrase; the plain file is left
                // untouched.
                Secure.DecyptSecure(folder.File("cipher.bin"), folder.File("back.txt"), Phrase("phrase-2"));

                Assert.NotEqual("schedule content", File.ReadAllText(folder.File("cipher.bin")));
                Assert.Equal("schedule content", File.ReadAllText(folder.File("back.txt")));
            }
        }

        [Fact]
        public void Text_that_is_not_cipher_text_is_given_back_unchanged()
        {
            // Plain text passed to DecryptSecure comes back unchanged rather than causing an
            // exception.
            Assert.Equal("stored in clear", Secure.DecryptSecure("stored in clear", Phrase("phrase-3")));
        }
    }
}
