/*
 * Carries license details as plain settable properties with no validation: activation and
 * installation codes, company, domain and machine identity, validity dates, counts of players,
 * users and products, and credentials. The parameterless constructor leaves every string null,
 * every date at DateTime.MinValue and every number at zero. CheckForNulls replaces each null
 * string with an empty one in place, so a caller that runs it after construction or
 * deserialization can read or serialize the strings without null checks.
 */
using System;

namespace Daltemex.Common
{
    public class LicenseInformation
    {
        public string ActivationCode { get; set; }
        public int AllowedMachineCodeChanges { get; set; }
        public string ApplicationName { get; set; }
        public int BackOfficeType { get; set; }
        public bool CallHome { get; set; }
        public string CompanyId { get; set; }
        public string CompanyName { get; set; }
        public int DaysLeft { get; set; }
        public string Domain { get; set; }
        public string DongleNumber { get; set; }
        public string ErrorMessage { get; set; }
        public string Fingerprint { get; set; }
        public string InstallationCode { get; set; }
        public string InstallationGuid { get; set; }
        public string InstallationLocation { get; set; }
        public bool IsMachineIndependent { get; set; }
        /// <summary>
        /// Dates are value types, so CheckForNulls leaves them alone and an unset date stays
        /// DateTime.MinValue.
        /// </summary>
        public DateTime LicenseEnd { get; set; }
        public string LicenseFile { get; set; }
        public string LicenseFileFingerprint { get; set; }
        public DateTime LicenseStart { get; set; }
        public bool LookForDongle { get; set; }
        public string MachineName { get; set; }
        public int NumberOfPlayerOpenings { get; set; }
        public int NumberOfPlayers { get; set; }
        public int NumberOfProducts { get; set; }
        public int NumberOfUsers { get; set; }
        public string DaltemexLicenseVersion { get; set; }
        public string Password { get; set; }
        public string ProductCode { get; set; }
        public int RenewalGrace { get; set; }
        public bool TieToDomain { get; set; }
        public string Username { get; set; }
        public string DaltemexLicenseType { get; set; }

        /// <summary>
        /// Sets nothing, so every string stays null until the caller assigns it or CheckForNulls
        /// runs.
        /// </summary>
        public LicenseInformation()
        { }

        /// <summary>
        /// This is here because some old build was not serializing and getting nulls for property values.i.e.<ProductCode />.
        /// Made no sense since property always had string.empty when serializing.. numerous trace calls.
        /// The service compile included these changes yet servier still gets nulls.
        /// </summary>
        /// <param name="licInfo"></param>
        public static void CheckForNulls(LicenseInformation licInfo)
        {
            // All nineteen string properties get the same test; a non-null value, even an empty
            // one, is kept as it is, and a string property added to the class needs its own pair
            // of lines here to be covered. A null licInfo throws NullReferenceException on this
            // first access.
            if (licInfo.ActivationCode == null)
                licInfo.ActivationCode = string.Empty;
            if (licInfo.ApplicationName == null)
                licInfo.ApplicationName = string.Empty;
            if (licInfo.CompanyId == null)
                licInfo.CompanyId = string.Empty;
            if (licInfo.CompanyName == null)
                licInfo.CompanyName = string.Empty;
            if (licInfo.Domain == null)
                licInfo.Domain = string.Empty;
            if (licInfo.DongleNumber == null)
                licInfo.DongleNumber = string.Empty;
            if (licInfo.ErrorMessage == null)
                licInfo.ErrorMessage = string.Empty;
            if (licInfo.Fingerprint == null)
                licInfo.Fingerprint = string.Empty;
            if (licInfo.InstallationCode == null)
                licInfo.InstallationCode = string.Empty;
            if (licInfo.InstallationGuid == null)
                licInfo.InstallationGuid = string.Empty;
            if (licInfo.InstallationLocation == null)
                licInfo.InstallationLocation = string.Empty;
            if (licInfo.LicenseFile == null)
                licInfo.LicenseFile = string.Empty;
            if (licInfo.LicenseFileFingerprint == null)
                licInfo.LicenseFileFingerprint = string.Empty;
            if (licInfo.MachineName == null)
                licInfo.MachineName = string.Empty;
            if (licInfo.DaltemexLicenseVersion == null)
                licInfo.DaltemexLicenseVersion = string.Empty;
            if (licInfo.Password == null)
                licInfo.Password = string.Empty;
            if (licInfo.ProductCode == null)
                licInfo.ProductCode = string.Empty;
            if (licInfo.Username == null)
                licInfo.Username = string.Empty;
            if (licInfo.DaltemexLicenseType == null)
                licInfo.DaltemexLicenseType = string.Empty;

        }


    }

}
