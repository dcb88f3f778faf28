/*
 * Checks LastUsed's own XML handling three ways: a direct WriteXml/ReadXml round trip, ReadXml
 * given an element of another name, and a round trip through XmlSerializer. Each check compares
 * the string fields that come back, and the serializer case also requires the reader to end at
 * EOF.
 */
using System.IO;
using System.Xml;
using System.Xml.Serialization;
using Daltemex.Studio.Modules;
using Xunit;

namespace Daltemex.Studio.Tests
{
    /// <summary>The profile's last-used list as it is saved to and read from the local server's settings.</summary>
    public class ProfileTests
    {
        [Fact]
        public void LastUsedItem_WrittenAndReadBack()
        {
            var text = new StringWriter();
            // No declaration is written, so the reader below sees only what WriteXml produced.
            using (var writer = XmlWriter.Create(text, new XmlWriterSettings { OmitXmlDeclaration = true }))
            {
                // All three fields are strings, the date and version included, and they must come
                // back unchanged.
                new LastUsed { ModuleName = "Schedule Builder", DateTime = "6/10/2025 9:00 AM", Version = "8.01.0.0" }.WriteXml(writer);
            }

            var read = new LastUsed();
            using (var reader = XmlReader.Create(new StringReader(text.ToString())))
            {
                read.ReadXml(reader);
            }

            Assert.Equal("Schedule Builder", read.ModuleName);
            Assert.Equal("6/10/2025 9:00 AM", read.DateTime);
            Assert.Equal("8.01.0.0", read.Version);
        }

        [Fact]
        public void LastUsed_IgnoresAnotherElement()
        {
            var read = new LastUsed { ModuleName = "Kept" };
            // RecentItem is not the element ReadXml reads, so nothing is taken from it.
            using (var reader = XmlReader.Create(new StringReader("<RecentItem ModuleName=\"Other\" />")))
            {
                read.ReadXml(reader);
            }

            // ModuleName keeps the value it was given before ReadXml ran.
            Assert.Equal("Kept", read.ModuleName);
        }

        [Fact]
        public void LastUsed_RoundTripsThroughXmlSerializer()
        {
            var serializer = new XmlSerializer(typeof(LastUsed));
            var text = new StringWriter();
            serializer.Serialize(text, new LastUsed { ModuleName = "Schedule Builder", DateTime = "6/10/2025 9:00 AM", Version = "8.01.0.0" });

            // A fresh reader over the serialized text, which Deserialize must consume completely,
            // as the EOF check below confirms.
            using (var reader = XmlReader.Create(new StringReader(text.ToString())))
            {
                var read = (LastUsed)serializer.Deserialize(reader);

                Assert.Equal("Schedule Builder", read.ModuleName);
                Assert.Equal("8.01.0.0", read.Version);
                // The element is read to its end, as a list of them needs.
                Assert.True(reader.EOF);
            }
        }
    }
}
