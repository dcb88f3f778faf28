/*
 * Lets a factory convert a single flat content log by wrapping it in a one-element array and
 * delegating to the array overload, so the table and errors come back just as they would for that
 * overload. A null factory or log throws instead of returning false.
 */
using System;
using System.Data;

namespace Daltemex.Moxie.LogServer.Flattening.Data
{
    public static class IFlatContentLogDataTableFactoryExtensionMethods
    {
        /// <summary>
        /// Gets a <see cref="DataTable" /> based on the given <see cref="IFlatContentLog" />.
        /// </summary>
        public static Boolean TryGetDataTable(this IFlatContentLogDataTableFactory factory, IFlatContentLog flatContentLog, out DataTable dataTable, out String[] errors)
        {
            if(factory == null)
                throw new ArgumentNullException("factory");

            if (flatContentLog == null)
                throw new ArgumentNullException("flatContentLog");

            return factory.TryGetDataTable(new[] { flatContentLog }, out dataTable, out errors);
        }
    }
}
