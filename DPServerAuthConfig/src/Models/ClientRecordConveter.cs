/*
 * Converts client records to and from single tab-separated text lines. Writing joins the friendly
 * name, thumbprint, a UTC date string and the added-by value. Reading splits a line on tabs and
 * fills a new model from the first four tokens.
 */
namespace DPServerAuthConfig.Models
{
    using System;
    using System.Globalization;
    using System.Text;
    using DPServerAuthConfig.ViewModel;

    /// <summary>
    /// Record format (tab separated): FRIENDLY_NAME, THUMBPRINT, DATE_STRING, ADDED_BY
    /// </summary>
    public static class ClientRecordConveter
    {
        private const char Delimiter = '\t';

        public static string[] ParseLineInTokens(string line)
        {
            return line.Split(Delimiter);
        }

        public static string GetLineRecord(ClientRecordModel record)
        {
            // 300 is only the initial capacity, and the builder grows for longer records.
            StringBuilder builder = new StringBuilder(300);

            builder.Append(record.FriendlyName).Append(Delimiter);
            builder.Append(record.Thumbprint).Append(Delimiter);
            if (record.AddedDate.HasValue)
            {
                // The invariant culture lets GetClientRecord parse the string back the same way on
                // any machine locale.
                builder.Append(record.AddedDate.Value.ToUniversalTime().ToString(CultureInfo.InvariantCulture)).Append(Delimiter);
            }
            else
            {
                // A record with no date is stamped with the current UTC time when it is written.
                builder.Append(DateTime.UtcNow.ToString(CultureInfo.InvariantCulture)).Append(Delimiter);
            }

            builder.Append(record.AddedBy);

            return builder.ToString();
        }

        public static ClientRecordModel GetClientRecord(string line)
        {
            ClientRecordModel model = new ClientRecordModel();
            // A line with fewer than four fields makes the indexing below throw, and a tab inside
            // any value shifts the later fields.
            string[] tokens = ParseLineInTokens(line);
            // Subject is not stored in the line, because setting FriendlyName derives it again.
            model.FriendlyName = tokens[0];
            model.Thumbprint = tokens[1];
            // DateTimeStyles.AssumeUniversal treats date/time as utc date/time
            model.AddedDate = DateTime.Parse(tokens[2], CultureInfo.InvariantCulture, DateTimeStyles.AssumeUniversal);
            model.AddedBy = tokens[3];
            return model;
        }
    }
}
