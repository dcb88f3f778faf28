/*
 * Converts between the log server protocol and an integer index for a bound selector. Ftp is 0 and
 * FtpSecure is 1; anything else, in either direction, ends up on the Ftp side.
 */
using System;
using System.Net.Ftp.Common.Enums;
using System.Windows.Data;
using Daltemex.Common.Common;
using Daltemex.Moxie.ContentLogging.Configuration.Enums;

namespace Daltemex.Moxie.ContentLogging.Configuration.Converters
{
    public class ProtocolEnumToStringValueConverter : IValueConverter
    {
        #region Public Methods
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (value != null)
            {
                // This cast has no catch around it, so a non-null value that is not a
                // LogServerProtocol throws out of Convert.
                LogServerProtocol serverProtocol = (LogServerProtocol)value;
                switch (serverProtocol)
                {
                    case LogServerProtocol.Ftp:
                        return 0;
                    case LogServerProtocol.FtpSecure:
                        return 1;
                }
            }
            return 0;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            try
            {
                // Unboxing needs a real int. Null or any other boxed type throws here and is
                // caught, giving Ftp. Example: 1 gives FtpSecure, while 0 or 5 give Ftp.
                int intValue = (int)value;

                switch (intValue)
                {
                    case 1:
                        return LogServerProtocol.FtpSecure;
                }
            }
            catch (Exception)
            {

            }
            
            return LogServerProtocol.Ftp;
        }
        #endregion
    }
}
