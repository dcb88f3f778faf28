using System;

namespace Daltemex.Moxie.DSConfiguration.Utils
{
    /// <summary>
    /// The rule of the client-identification passphrase (ClientConfigurationBL): a passphrase left as it was read (the
    /// stored one, or the mask shown for one the data server has applied) passes; a new one must be 5 to 256 characters
    /// long, without leading or trailing spaces (the rule of the players' pass phrase), and be confirmed.
    /// </summary>
    public class PassphraseValidator
    {
        private const int MinimumLength = 5;
        private const int MaximumLength = 256;

        public bool Validate(string originalPassphrase, bool dataServerHasAppliedPassphrase, string passphrase, string confirmPassphrase, string maskingString)
        {
            if (dataServerHasAppliedPassphrase && string.Equals(passphrase, maskingString, StringComparison.Ordinal))
            {
                return true;
            }
            if (!string.IsNullOrEmpty(originalPassphrase) && string.Equals(passphrase, originalPassphrase, StringComparison.Ordinal))
            {
                return true;
            }
            if (string.IsNullOrWhiteSpace(passphrase) || passphrase.Length < MinimumLength || passphrase.Length > MaximumLength
                || char.IsWhiteSpace(passphrase, 0) || char.IsWhiteSpace(passphrase, passphrase.Length - 1))
            {
                return false;
            }
            return string.Equals(passphrase, confirmPassphrase, StringComparison.Ordinal);
        }
    }
}
