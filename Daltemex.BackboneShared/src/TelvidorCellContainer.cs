/*
 * Reads and writes a list of cell entries in a line-based text format: a definition GUID line, a
 * count line, then six lines per cell (cell reference, blank line, value length, value, id type,
 * change state). Read accepts a stream only when its first line matches the GUID, and uses each
 * stored length to read the value as a fixed run of characters. Write recomputes every length
 * before writing it, so a later Read lines up with the text.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;

namespace Daltemex.BackboneShared
{
    public class TelvidorCellContainer : ITelvidorCellContainer
    {
        #region -- Constants --
        private const string _DefinitionGuid = "0AEE35D2-B11E-4f32-8A0D-EC49C2FD34AA";
        #endregion

        #region -- Private Fields --
        private List<TelvidorCellItem> _CellFields;
        private int _Count;
        #endregion

        #region -- Properties --
        public List<TelvidorCellItem> CellFields
        {
            get { return _CellFields; }
            set { _CellFields = value; }
        }
        public int Count
        {
            get { return _Count; }
            set { _Count = value; }
        }
        #endregion

        #region -- Construction --
        public TelvidorCellContainer()
        {
            _Count = 0;
            _CellFields = new List<TelvidorCellItem>();
        }
        #endregion

        #region ---- ITelvidorCellContainer ----
        public void Read(TextReader tr)
        {
            //read guid def id - to indicate valid def..
            string val = tr.ReadLine();
            // On a mismatch, including an empty stream where ReadLine gives null, Read returns
            // before touching Count or CellFields.
            if (string.Compare(val, _DefinitionGuid, StringComparison.OrdinalIgnoreCase) != 0)
                return;

            //read # of cells contained
            _Count = ReadIntSafe(tr);

            for (int i = 0; i < _Count; i++)
            {
                TelvidorCellItem item = new TelvidorCellItem();
                //read each def...

                //cell
                item.Cell = tr.ReadLine();
                //c1
                tr.ReadLine();
                //size
                item.Size = ReadIntSafe(tr);
                // Reads exactly Size characters, then the two line-break characters, so a value
                // may itself hold line breaks; e.g. Size 3 over "abc\r\n" returns "abc" and leaves
                // the reader at the id type line.
                item.Value = ReadString(tr, item.Size);
                //idtype
                item.IdType = ReadIntSafe(tr);
                //state
                item.StateChange = (TelvidorCellChangeState)ReadIntSafe(tr);

                //only add when there is data
                if (item.Size > 0)
                {
                    // Records with Size zero are still fully consumed but not kept, and kept
                    // records are appended to whatever CellFields already holds.
                    _CellFields.Add(item);
                }
            }

            // Count ends as the number of kept records, not the number from the header line.
            _Count = _CellFields.Count;
        }
        public void Write(TextWriter tw)
        {
            Write(_CellFields, tw);
        }

        public static void Write(IList<TelvidorCellItem> cells, TextWriter writer)
        {
            // Only cells with a non-empty value are written, and the header count comes from the
            // same filter, so it matches the records that follow.
            var valueCells = cells.Where(c => !string.IsNullOrEmpty(c.Value));
            // Read takes each value plus a two-character line break, so lines end in "\r\n" on
            // every platform (Mono's default is "\n").
            writer.NewLine = "\r\n";
            writer.WriteLine(_DefinitionGuid);
            writer.WriteLine(valueCells.Count());

            foreach (TelvidorCellItem item in valueCells)
            {
                writer.WriteLine(item.Cell);
                // This blank line fills the slot Read skips after the cell reference.
                writer.WriteLine(string.Empty);

                // Size is recomputed from the value so Read's fixed-length read matches the text
                // written; a value over 32767 characters overflows TelvidorCellItem's short Size.
                item.Size = String.IsNullOrEmpty(item.Value) ? 0 : item.Value.Length;
                writer.WriteLine(item.Size);
                writer.WriteLine(item.Value);
                writer.WriteLine(item.IdType);
                writer.WriteLine((int)item.StateChange);
            }
        }

        #endregion

        #region ---Private methods-----

        /// <summary>
        /// Returns 0 when the line is missing, is not an integer, or reading throws, so an
        /// unreadable header count reads as zero cells.
        /// </summary>
        private static int ReadIntSafe(System.IO.TextReader tr)
        {
            int result;
            try
            {
                if (!Int32.TryParse(tr.ReadLine(), out result))
                {
                    result = 0;
                }
            }
            catch
            {
                result = 0;
            }
            return result;
        }



        private static string ReadString(TextReader tr, int count)
        {
            // Asking for two characters past count takes in the CR/LF that Write puts after each
            // value; Math.Min trims them off, as well as any short read.
            char[] charBuffer = new char[count + 2];//buffer room for cr/lf - dont read
            int readCount = tr.Read(charBuffer, 0, charBuffer.Length);
            return new string(charBuffer, 0, Math.Min(count, readCount));

        }


        #endregion
    }
}
