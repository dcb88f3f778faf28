using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Xml;
using System.Xml.Serialization;
using System.IO;
using System.Text.RegularExpressions;

namespace Daltemex.ListXml
{

    /// <summary>
    ///     Identifies a play list by children. Supports KX7 (Xml) and KX8 (simple) formats.
    /// </summary>
    public class ListStructure : IDisposable
    {

        private const string GUIDFORMAT = "N";
        private const Int32 GUIDSIZE = 32;
        // The line form is read back split on "\r\n" (TryParse7), so it is written with "\r\n" on
        // every platform, not Environment.NewLine ("\n" under Mono on Linux).
        private const string LINEBREAK = "\r\n";

        /// <summary>
        ///     A list of the surrounding children.
        /// </summary>
        private Dictionary<Guid, Child> _ItemChildren;
        /// <summary>
        ///     The list most recently returned by the getter. The XML reader fills that list, so
        ///     its entries are copied into the structure after reading.
        /// </summary>
        private List<Child> _LastItemChildren;
        /// <summary>
        /// The getter returns a new list built from the dictionary values. Changing that list does
        /// not change this structure, so to change it, assign the whole list back.
        /// </summary>
        public List<Child> ItemChildren
        {
            get
            {
                CreateItemChildren();
                _LastItemChildren = _ItemChildren.Values.ToList();
                return _LastItemChildren;
            }

            // Assigning a list replaces every entry. Each child's GUID becomes its key, so GUIDs
            // must be distinct.
            set
            {
                _ItemChildren.Clear();

                foreach (Child child in value)
                {
                    _ItemChildren.Add(child.ChildGuid, child);
                }
            }
        }

        public ListStructure()
        {
            CreateItemChildren();
        }

        /// <summary>
        ///     Adds a Child to the list.
        /// </summary>
        /// <param name="guid">
        ///     The GUID of the child.
        /// </param>
        /// <param name="name">
        ///     The name of the child. (not used)
        /// </param>
        public void AddChild(Guid guid, string name)
        {
            CreateItemChildren();

            // A GUID that is already present is left as it is. ModifyChild only reports that it
            // exists; the name argument changes nothing.
            if (!ChildExists(guid))
            {
                Child child = new Child();
                child.ChildGuid = guid;

                _ItemChildren.Add(guid, child);
            }
            else
            {
                ModifyChild(guid, name);
            }
        }

        /// <summary>
        ///     Adds a Child to the list with a string GUID.
        /// </summary>
        /// <param name="guid">
        ///     The GUID of the child.
        /// </param>
        /// <param name="name">
        ///     The name of the child. (not used)
        /// </param>
        public void AddChild(string guid, string name)
        {
            // new Guid(string) throws on null or malformed text. The string overloads pass that
            // exception on instead of returning false.
            AddChild(new Guid(guid), name);
        }

        /// <summary>
        ///     Change a child's GUID.
        /// </summary>
        /// <param name="guid">
        ///     The new GUID.
        /// </param>
        /// <param name="name">
        ///     The name of the child. (not used)
        /// </param>
        /// <returns>
        ///     True if the GUID exists. False if the GUID doesn't exist.
        /// </returns>
        public bool ModifyChild(Guid guid, string name)
        {
            bool retval = false;

                // This only tests for presence. No entry is altered and the GUID stays the same.
                if (_ItemChildren != null && _ItemChildren.ContainsKey(guid))
                {
                    retval = true;
                }

            return retval;
        }

        /// <summary>
        ///     Change a child's GUID.
        /// </summary>
        /// <param name="guid">
        ///     The new GUID as a string.
        /// </param>
        /// <param name="name">
        ///     The name of the child. (not used)
        /// </param>
        /// <returns>
        ///     True if the GUID exists. False if the GUID doesn't exist.
        /// </returns>
        public bool ModifyChild(string guid, string name)
        {
            return ModifyChild(new Guid(guid), name);
        }

        /// <summary>
        ///     Creates a list of children.
        /// </summary>
        private void CreateItemChildren()
        {
            if (_ItemChildren == null)
            {
                _ItemChildren = new Dictionary<Guid, Child>();
            }
        }

        /// <summary>
        ///     Returns whether the list contains the given child.
        /// </summary>
        /// <param name="guid">
        ///     The GUID of the child to be tested.
        /// </param>
        /// <returns>
        ///     True if the child is found. False otherwise.
        /// </returns>
        public bool ChildExists(Guid guid)
        {
            CreateItemChildren();
            return _ItemChildren.ContainsKey(guid);
        }

        /// <summary>
        ///     Returns whether the list contains the given child.
        /// </summary>
        /// <param name="guid">
        ///     The string GUID of the child to be tested.
        /// </param>
        /// <returns>
        ///     True if the child is found. False otherwise.
        /// </returns>
        public bool ChildExists(string guid)
        {
            return ChildExists(new Guid(guid));
        }

        /// <summary>
        ///     Returns whether the list contains the given child.
        /// </summary>
        /// <param name="guid">
        ///     The GUID of the child to be tested.
        /// </param>
        /// <param name="name">
        ///     The name of the child to be tested. (not used)
        /// </param>
        /// <returns>
        ///     True if the child is found. False otherwise.
        /// </returns>
        public bool ChildExists(Guid guid, string name)
        {
            CreateItemChildren();
            return ChildExists(guid);
        }

        /// <summary>
        ///     Returns whether the list contains the given child.
        /// </summary>
        /// <param name="guid">
        ///     The string GUID of the child to be tested.
        /// </param>
        /// <param name="name">
        ///     The name of the child to be tested. (not used)
        /// </param>
        /// <returns>
        ///     True if the child is found. False otherwise.
        /// </returns>
        public bool ChildExists(string guid, string name)
        {
            return ChildExists(new Guid(guid));
        }

        /// <summary>
        ///     Removes a child from the list.
        /// </summary>
        /// <param name="guid">
        ///     The GUID of the child to delete.
        /// </param>
        public void DeleteChild(Guid guid)
        {
            CreateItemChildren();
            if (_ItemChildren.ContainsKey(guid))
            {
                _ItemChildren.Remove(guid);
            }
        }

        /// <summary>
        ///     Removes a child from the list.
        /// </summary>
        /// <param name="guid">
        ///     The GUID of the child to delete.
        /// </param>
        public void DeleteChild(string guid)
        {
            DeleteChild(new Guid(guid));
        }

        /// <summary>
        ///     Parses a play list in text or Xml form into a list structure.
        /// </summary>
        /// <param name="text">
        ///     The play list text to be parsed.
        /// </param>
        public ListStructure Parse(string text)
        {
            ListStructure structure;
            if (!string.IsNullOrEmpty(text))
            {
                if (TryParse(text, out structure))
                {
                    return structure;
                }
            }

            // if we got here, we failed to get a list. Return a valid, but empty, object.
            return new ListStructure();
        }

        /// <summary>
        /// Text starting with "&lt;" is treated as XML and anything else as the line-based format.
        /// Null or empty text yields false with a null structure.
        /// </summary>
        public static bool TryParse(string text, out ListStructure stucture)
        {
            if (!string.IsNullOrEmpty(text))
            {
                if (text.StartsWith("<"))
                {
                    return TryParse6_07(text, out stucture);
                }
                else
                {
                    return TryParse7(text, out stucture);
                }
            }

            stucture = null;
            return false;
        }

        /// <summary>
        /// The line format is: line 0 is a version that is not checked, line 1 is the count, and
        /// then one GUID per line. Lines are split only on "\r\n".
        /// </summary>
        private static bool TryParse7(string text, out ListStructure structure)
        {
            structure = null;

            // this is a KX8 playlist - just a list of names with the version and count.

            // count
            string[] lines = Regex.Split(text, "\r\n");
            if (lines.Length < 2)
            {
                return false;
            }

            int count = 0;
            // If the count line is not a number, TryParse leaves count at 0, so the list is
            // rejected below.
            Int32.TryParse(lines[1], out count);

            // a playlist of 0 elements yields no structure.
            if (count == 0)
            {
                return false;
            }

            // record the guids.
            List<Child> children = new List<Child>();

            // The loop trusts the declared count. If there are fewer lines than the count, or a
            // line is not a GUID, the exception is caught and that entry is skipped. Lines beyond
            // the count are ignored.
            for (int j = 0; j < count; j++)
            {
                try
                {
                    string guid = lines[j + 2];
                    children.Add(new Child { ChildGuid = new Guid(guid) });
                }
                catch (Exception)
                {
                    // skip this one.
                }
            }

            // and stuff it into the structure.
            structure = new ListStructure();
            // AddChild keeps only the first entry for a GUID that appears more than once.
            foreach (Child child in children)
            {
                structure.AddChild(child.ChildGuid, null);
            }
            return true;
        }

        /// <summary>
        ///     Takes a binary blob of data and reads a GUID from its first 16 bytes.
        /// </summary>
        /// <param name="data">
        ///     The data blob to be parsed.
        /// </param>
        /// <returns>
        ///     The GUID read from the blob.
        /// </returns>
        private static Guid GetGuid(byte[] data)
        {
            int a = data[0] << 24 | data[1] << 16 | data[2] << 8 | data[3];
            short b = (short)(data[4] << 8 | data[5]);
            short c = (short)(data[6] << 8 | data[7]);
            byte d = data[8];
            byte e = data[9];
            byte f = data[10];
            byte g = data[11];
            byte h = data[12];
            byte i = data[13];
            byte j = data[14];
            byte k = data[15];

            return new Guid(a, b, c, d, e, f, g, h, i, j, k);
        }

        private static bool TryParse6_07(string text, out ListStructure stucture)
        {
            XmlSerializer deser = new XmlSerializer(typeof(ListStructure));
            // The text is re-encoded as UTF-8 bytes so that the reader sees a byte stream. This
            // agrees with the UTF-8 writer in ToXMLString.
            MemoryStream stream = new MemoryStream(StringToUTF8ByteArray(text));

            // With XmlResolver set to null, external entities and DTDs referenced by the input are
            // never fetched.
            XmlReader reader = new XmlTextReader(stream) { XmlResolver = null, DtdProcessing = DtdProcessing.Ignore };

            // See if we can parse it as KX6 or 7.
            if (deser.CanDeserialize(reader))
            {
                try
                {
                    stucture = deser.Deserialize(reader) as ListStructure;
                    if (stucture != null && stucture._LastItemChildren != null)
                    {
                        List<Child> read = stucture._LastItemChildren;
                        stucture._LastItemChildren = null;
                        foreach (Child child in read)
                        {
                            stucture.AddChild(child.ChildGuid, null);
                        }
                    }
                    return !(stucture == null);
                }
                catch (InvalidOperationException)
                {
                }
            }

            stucture = null;
            return false;
        }

        //this method returns the list as text: version, count and one GUID per line
        public override string ToString()
        {

            // After Dispose the dictionary is null. In that case the output is a well-formed empty
            // list: version 1, count 0.
            if (_ItemChildren == null)
            {
                return ("1"
                    + LINEBREAK
                    + "0"
                    + LINEBREAK);
            }

            // look for the size of the object we have to build
            Int32 capacity = 2 + 2 * LINEBREAK.Length;

            // how many digits does count need?
            for (Int32 count = _ItemChildren.Count; count >= 10; count = count / 10)
            {
                capacity++;
            }

            // each guid
            capacity += _ItemChildren.Count * (GUIDSIZE + LINEBREAK.Length);

            // create a StringBuilder large enough for the entire list.
            StringBuilder retval = new StringBuilder(capacity);

            // and build the string.
            retval.Append("1").Append(LINEBREAK);

            retval.Append(_ItemChildren.Count.ToString()).Append(LINEBREAK);

            foreach (Child item in _ItemChildren.Values)
            {
                // The "N" format writes 32 hex digits with no dashes, which matches GUIDSIZE in
                // the capacity sum above. The text parser accepts this form back.
                retval.Append(item.ChildGuid.ToString(GUIDFORMAT)).Append(LINEBREAK);
            }

            return retval.ToString();
        }

        /// <summary>
        /// This returns null when serialization throws. The exception is only written to the
        /// console.
        /// </summary>
        public string ToXMLString()
        {
            try
            {
                string xmlString = null;
                MemoryStream memoryStream = new MemoryStream();
                XmlSerializer xs = new XmlSerializer(typeof(ListStructure));
                XmlTextWriter xmlTextWriter = new XmlTextWriter(memoryStream, Encoding.UTF8);
                xs.Serialize(xmlTextWriter, this);
                memoryStream = (MemoryStream)xmlTextWriter.BaseStream;
                xmlString = UTF8ByteArrayToString(memoryStream.ToArray());
                return xmlString;
            }
            catch (Exception e)
            {
                Console.WriteLine(e);
                return null;
            }
        }

        //Decodes the passed UTF8 ByteArray into a string
        string UTF8ByteArrayToString(byte[] characters)
        {
            UTF8Encoding encoding = new UTF8Encoding();
            string constructedString = encoding.GetString(characters);
            return (constructedString);
        }

        //converts the string into ByteArray
        static byte[] StringToUTF8ByteArray(string pXmlString)
        {
            UTF8Encoding encoding = new UTF8Encoding();
            return encoding.GetBytes(pXmlString);
        }

        #region IDisposable Members
        /// <summary>
        ///     Implementation of Dispose pattern.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        private bool disposed = false;

        /// <summary>
        ///     Dispose clean and release our data structures.
        /// </summary>
        /// <param name="disposing">
        ///     True we're called by Dispose. False is ignored.
        /// </param>
        protected virtual void Dispose(bool disposing)
        {
            // The dictionary is cleared and dropped only on the first call from Dispose(). Later
            // calls change nothing but the flag.
            if (!this.disposed)
            {
                if (disposing)
                {
                    _ItemChildren.Clear();
                    _ItemChildren = null;
                }
            }
            this.disposed = true;
        }

        #endregion
    }

    /// <summary>
    ///     Represents a child in a list structure.
    /// </summary>
    public class Child
    {

        private Guid _ChildGuid;
        public Guid ChildGuid
        {
            get { return _ChildGuid; }
            set { _ChildGuid = value; }
        }
    }

}
