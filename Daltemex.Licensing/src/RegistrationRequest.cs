using System.ServiceModel;
using Daltemex.Common;

namespace Daltemex.Registration
{
    /// <summary>The maker's registration service: it renews the licence described and sends back its licence file.</summary>
    [ServiceContract]
    public interface IRegistrationRequest
    {
        [OperationContract]
        LicenseFileInfo CallHomeEx1(LicenseFileInfo licenseFileInfo);
    }

    /// <summary>The licence information as the registration service takes and gives it back (with LicenseFile filled).</summary>
    public class LicenseFileInfo : LicenseInformation
    {
    }
}
