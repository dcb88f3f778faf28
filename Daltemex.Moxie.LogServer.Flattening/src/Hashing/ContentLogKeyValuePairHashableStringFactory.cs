/*
 * Builds the canonical text a key-value pair is hashed from: a colon, the trimmed name, a colon,
 * the DataType enum's integer value, a colon, then the value converted with invariant culture and
 * trimmed.
 */
using Daltemex.Moxie.ContentLogging;
using System;
using System.Globalization;
using System.Linq;
using System.Text;

namespace Daltemex.Moxie.LogServer.Flattening.Hashing
{
    public class ContentLogKeyValuePairHashableStringFactory
    {
        public String GetHashableString(IContentLogKeyValuePair kvp)
        {
            if (kvp == null)
                throw new ArgumentNullException("kvp");

            var builder = new StringBuilder();

            builder.Append(":");
            builder.Append(kvp.Name.Trim());//NO NULLS
            builder.Append(":");
            builder.Append(((Int32)kvp.DataType).ToString(CultureInfo.InvariantCulture).Trim());//NO NULLS            
            builder.Append(":");
            // A null value converts to an empty string, so name " Count ", DataType 3 and value
            // null give ":Count:3:", while value 42 gives ":Count:3:42".
            builder.Append(Convert.ToString(kvp.Value, CultureInfo.InvariantCulture).Trim());//POSSIBLY NULL            

            return builder.ToString();
        }
    }
}
