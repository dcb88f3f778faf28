namespace Daltemex.BackboneShared
{
    /// <summary>
    /// NotSet has the value 3, after the real states.
    /// </summary>
    public enum MessageEncryptionStatus
    {
        /// <summary>
        /// No Session Key...Not Encrypted.
        /// </summary>
        Off = 0,

        /// <summary>
        /// Encrypted.
        /// </summary>
        On = 1,

        /// <summary>
        /// Files were excluded from encryption in this message.
        /// </summary>
        OnExceptFiles = 2,
        NotSet = 3
    }
}
