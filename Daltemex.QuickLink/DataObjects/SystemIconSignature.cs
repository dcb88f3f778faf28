namespace Daltemex.QuickLink.DataObjects
{
    /// <summary>
    /// Signature of the icon the system shows for a file extension: its length and checksum.
    /// </summary>
    public class SystemIconSignature
    {
        public string Extension { get; set; }

        public int ByteLength { get; set; }

        public string Crc { get; set; }
    }
}
