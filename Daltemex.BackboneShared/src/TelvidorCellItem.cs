/*
 * Holds one cell entry: its location packed as a short row and a byte column, plus a value, its
 * length, an id type and a change state. Setters narrow int inputs by casting to byte or short, so
 * out-of-range numbers wrap rather than fail. The Cell string is split into row and column on set
 * and rebuilt by CellLocation on get.
 */
namespace Daltemex.BackboneShared
{
    public class TelvidorCellItem
    {
        #region -- Constants --
        private const int AValue = 65; // the code for the letter 'A' 

        private const int CharacterCount = 26; // number of characters in the english alphabet
        #endregion

        #region -- Private Fields --

        private byte _Column;
        private byte _IdType;
        private short _Row;
        private short _Size;
        private byte _StateChange;
        private string _Value;
        #endregion

        #region -- Properties --

        public string Cell
        {
            get { return CellLocation.ToCellString(_Row, _Column); }
            set
            {
                // Only row and column are kept, so the getter returns CellLocation's rendering of
                // them rather than the string that was set.
                _Row = (short)GetRowFromString(value);
                _Column = (byte)CellLocation.GetColumnFromString(value);

            }
        }

        public int IdType
        {
            get { return _IdType; }
            set { _IdType = (byte)value;}
        }

        public int Row
        {
            get { return _Row; }
        }
        public int Column
        {
            get { return _Column; }
        }

        public int Size
        {
            get {return _Size;}
            set { _Size = (short)value; }
        }
        public TelvidorCellChangeState StateChange
        {
            get { return (TelvidorCellChangeState)_StateChange; }
            set { _StateChange = (byte)value; }
        }
        public string Value
        {
            get { return _Value; }
            set { _Value = value; }
        }

        //client may want notification immediately. packet has priority
        public bool Priority { get; set; }

        #endregion


        /// <summary>
        /// Skips leading uppercase letters and parses the rest: "AB12" gives 12, while "ab12" keeps
        /// its lowercase letters, fails the parse and gives 0.
        /// </summary>
        public static int GetRowFromString(string cellString)
        {
            int result = 0;
            int i = 0;
            while (cellString[i] >= 'A' && cellString[i] <= 'Z')
            {
                i++;
            }
            int.TryParse(cellString.Substring(i), out result);
            return result;
        }


        public static int GetColumnFromString(string cellString)
        {
            return CellLocation.GetColumnFromString(cellString);
        }
    }
}
