namespace Daltemex.Script.Api.Concrete
{
    /// <summary>
    /// Provides cell location coordinates.
    /// </summary>
    public class CellLocation : ICellLocation
    {
        #region Constructors ...

        /// <summary>
        /// Trivial constructor.
        /// </summary>
        public CellLocation(int column, int row)
        {
            this.Row = row;
            this.Column = column;
        }

        #endregion

        #region Public Properties ...

        /// <summary>
        /// Provides the column coordinate.
        /// </summary>
        public int Column { get; set; }

        /// <summary>
        /// Provides the row coordinate.
        /// </summary>
        public int Row { get; set; }

        /// <summary>
        /// Gets a value indicating if the cell location is valid.
        /// </summary>
        public bool IsValid
        {
            get
            {
                // These limits match the ranges checked in CellLocationConverter: columns 1 to 199
                // and rows 1 to 999.
                if (this.Column < 1 || this.Column > 199)
                {
                    return false;
                }

                if (this.Row < 1 || this.Row > 999)
                {
                    return false;
                }

                return true;
            }
        }

        #endregion

        #region Overrides ...

        public override string ToString()
        {
            // Column first, then row: column 2, row 12 gives "2,12".
            return string.Format("{0},{1}", this.Column, this.Row);
        }

        #endregion
    }
}
