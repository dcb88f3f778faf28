using System;

namespace Daltemex.Moxie.Database.SqlClient
{
    /// <summary>
    /// Limits of SQL Server column types, for checking values before they are written; some are
    /// narrower than the .NET type of the same name.
    /// </summary>
    public static class SqlClientValueRanges
    {
        /// <summary>
        ///   Microsoft SQL Server single values has a range of -3.4 E +38 to 3.4 E + 38.
        /// </summary>
        public const float SingleMinValue = -3.4E+38f;

        /// <summary>
        ///   Microsoft SQL Server single values has a range of -3.4 E +38 to 3.4 E + 38.
        /// </summary>
        public const float SingleMaxValue = 3.4E+38f;

        /// <summary>
        ///   Microsoft SQL Server double values has a range of -1.79 E +308 to 1.79 E +308.
        /// </summary>
        public const double DoubleMinValue = -1.79E+308;

        /// <summary>
        ///   Microsoft SQL Server double values has a range of -1.79 E +308 to 1.79 E +308.
        /// </summary>
        public const double DoubleMaxValue = 1.79E+308;

        /// <summary>
        ///   Decimal values are limited to a range of -9999999999999999999.999999999
        ///   to 9999999999999999999.999999999.
        /// </summary>
        public const decimal DecimalMinValue = -9999999999999999999.999999999m;

        /// <summary>
        ///   Decimal values are limited to a range of -9999999999999999999.999999999
        ///   to 9999999999999999999.999999999.
        /// </summary>
        public const decimal DecimalMaxValue = 9999999999999999999.999999999m;

        /// <summary>
        ///   Microsoft SQL Server <see cref="DateTime"/> values has a range of 1753-01-01T00:00:00
        ///   to 9999-12-31T23:59:59.997.
        /// </summary>
        public static readonly DateTime DateTimeMinValue = new DateTime(1753, 1, 1, 00, 00, 00, DateTimeKind.Utc);

        /// <summary>
        ///   Microsoft SQL Server <see cref="DateTime"/> values has a range of 1753-01-01T00:00:00
        ///   to 9999-12-31T23:59:59.997.
        /// </summary>
        public static readonly DateTime DateTimeMaxValue = new DateTime(9999, 12, 31, 23, 59, 59, 997, DateTimeKind.Utc);
    }
}
