namespace Daltemex.Script.Api
{
    using System;

    /// <summary>
    /// The <see cref="ICell"/> interface provides a generic interface
    /// for accessing table data.
    /// </summary>
    public interface ICell 
    {
        /// <summary>
        /// Gets the parent Sheet object.
        /// </summary>
        ISheet Sheet
        {
            get;
        }

        /// <summary>
        /// Gets the the Excel row number
        /// </summary>
        int RowNumber
        {
            // The row number is 1-based, from 1 to 999.
            get;
        }

        /// <summary>
        /// Gets The the excel column number
        /// </summary>
        int ColumnNumber
        {
            // The column number is 1-based, from 1 to 199.
            get;
        }

        /// <summary>
        /// Gets The column header name
        /// </summary>
        string ColumnName
        {
            get;
        }

        /// <summary>
        /// Gets The full column and row name
        /// </summary>
        string Name
        {
            get;
        }

        /// <summary>
        /// Gets the fully qualified location of the current Data object and sheet.
        /// </summary>
        string FullPath
        {
            get;
        }

        /// <summary>
        /// Gets or sets  the value of the current cell in type String
        /// </summary>
        string Value
        {
            get;
            // Cell values are always read and written as strings. Converting them is the caller's
            // job.
            set;
        }
    }
}
