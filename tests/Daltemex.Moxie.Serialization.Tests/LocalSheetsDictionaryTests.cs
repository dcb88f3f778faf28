/*
 * Checks how LocalSheetsDictionary reads and writes through
 * System.Xml.Serialization.XmlSerializer. Entries become Sheet elements with SheetName and Value
 * attributes under a LocalSheets root, and an empty LocalSheets element reads back as an empty
 * dictionary. When the dictionary is a property of Folder, the Name written after it is still read
 * back.
 */
using System.IO;
using Daltemex.Moxie.Serialization;
using Xunit;

public class LocalSheetsDictionaryTests
{
    [Fact]
    public void XmlRoundTrip()
    {
        var sheets = new LocalSheetsDictionary<string, string> { { "Prices", "a;b" }, { "Menu", "c & d" } };
        var xmlSerializer = new System.Xml.Serialization.XmlSerializer(typeof(LocalSheetsDictionary<string, string>));

        var writer = new StringWriter();
        xmlSerializer.Serialize(writer, sheets);
        Assert.Contains("<LocalSheets", writer.ToString());
        // Each entry is written as a self-closing element with the key and value as attributes.
        Assert.Contains("<Sheet SheetName=\"Prices\" Value=\"a;b\" />", writer.ToString());

        var read = (LocalSheetsDictionary<string, string>)xmlSerializer.Deserialize(new StringReader(writer.ToString()));
        Assert.Equal(2, read.Count);
        // The ampersand is escaped on writing and restored on reading.
        Assert.Equal("c & d", read["Menu"]);
    }

    [Fact]
    public void EmptyContainerReadsAsEmpty()
    {
        var xmlSerializer = new System.Xml.Serialization.XmlSerializer(typeof(LocalSheetsDictionary<string, string>));
        var read = (LocalSheetsDictionary<string, string>)xmlSerializer.Deserialize(new StringReader("<LocalSheets />"));
        Assert.Empty(read);
    }

    public class Folder
    {
        public LocalSheetsDictionary<string, string> Sheets { get; set; }
        public string Name { get; set; }
    }

    [Fact]
    public void MembersAfterTheSheetsAreStillRead()
    {
        var xmlSerializer = new System.Xml.Serialization.XmlSerializer(typeof(Folder));
        // Runs with an empty and with a one-entry dictionary; in both cases reading Sheets must
        // end at the sheets element's close, so that the Name that follows is still read.
        foreach (var sheets in new[] { new LocalSheetsDictionary<string, string>(), new LocalSheetsDictionary<string, string> { { "Prices", "a;b" } } })
        {
            var writer = new StringWriter();
            xmlSerializer.Serialize(writer, new Folder { Sheets = sheets, Name = "Lobby" });

            var read = (Folder)xmlSerializer.Deserialize(new StringReader(writer.ToString()));
            Assert.Equal(sheets.Count, read.Sheets.Count);
            Assert.Equal("Lobby", read.Name);
        }
    }
}
