using System;
using System.Globalization;
using Daltemex.Data;

namespace Daltemex.Script.Util
{
    /// <summary>
    /// Makes sure the global data pipe's sheets are on the data server once the connection is
    /// initialized: the folder "||Data|Sources|DataPipe" with the data sheets "Sheet 1" to
    /// "Sheet 20" (the sheet indexes scripts address); existing sheets are kept.
    /// </summary>
    public class DataPipeSheetEnsurer
    {
        public const string DataPipePath = "||Data|Sources|DataPipe";
        public const int NumberOfSheets = 20;

        private readonly BackboneConnection _Connection;

        public DataPipeSheetEnsurer(BackboneConnection connection)
        {
            if (connection == null)
            {
                throw new ArgumentNullException("connection");
            }
            _Connection = connection;
            if (connection.IsInitialized)
            {
                EnsureSheets();
            }
            else
            {
                connection.Initialized += Connection_Initialized;
            }
        }

        private void Connection_Initialized(object sender, EventArgs e)
        {
            _Connection.Initialized -= Connection_Initialized;
            EnsureSheets();
        }

        private void EnsureSheets()
        {
            var folder = _Connection.EnsureFullPath(DataPipePath);
            for (int index = 1; index <= NumberOfSheets; index++)
            {
                var name = string.Format(CultureInfo.InvariantCulture, "Sheet {0}", index);
                if (folder.FindItem(name) == null)
                {
                    _Connection.AppendPublishItem(folder, new BackboneDataItem(name, new BackboneDataSheet(), BackboneDataType.DataSheetDataType));
                }
            }
        }
    }
}
