/*
 * Converts between three display strings and MessageEncryptionStatus values in both directions.
 * The two ConvertStatus overloads mirror each other, and both fall back to Off for anything they
 * do not recognise.
 */
namespace Daltemex.BackboneShared
{
    public static class MessageEncryptionHelper
    {
        #region Constant variables
        public const string OnStatus = "On";
        public const string OffStatus = "Off";
        public const string OnExceptFiles = "On, except for files";
        #endregion

        #region Object methods

        public static MessageEncryptionStatus ConvertStatus(string status)
        {
            // The match is exact and case-sensitive, so "on", "OFF" or null all fall through to
            // Off.
            switch (status)
            {
                case OffStatus:
                    return MessageEncryptionStatus.Off;
                case OnStatus:
                    return MessageEncryptionStatus.On;
                case OnExceptFiles:
                    return MessageEncryptionStatus.OnExceptFiles;
            }
            return MessageEncryptionStatus.Off;
        }

        public static string ConvertStatus(MessageEncryptionStatus status)
        {
            switch (status)
            {
                // For the three known values, converting to text and back returns the same value;
                // any other enum value becomes "Off" and reads back as Off.
                case MessageEncryptionStatus.Off:
                    return OffStatus;
                case MessageEncryptionStatus.On:
                    return OnStatus;
                case MessageEncryptionStatus.OnExceptFiles:
                    return OnExceptFiles;
                default:
                    return OffStatus;
            }
        }
        #endregion
    }
}
