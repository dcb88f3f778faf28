/*
 * Defines fourteen named states, the first fixed at zero and each later one one higher in
 * declaration order, so reordering members changes the numeric value of every later state.
 */
namespace Daltemex.LicensingCallHome
{
    enum StatusCodes
    {
        MakingServerConnection = 0,
        ConnectedToDS,
        FailedToConnectToDS,
        UpdatingLicenseViaDS,
        SuccessfullyUpdatedLicenseViaDS,
        FailedToUpdateLicenseViaDS,
        AttemptingToUpdateLicenseViaStudio,
        SuccessfullyUpdatedLicenseViaStudio,
        FailedToUpdateLicenseViaStudio,
        CouldNotUpdateLicense,
        ConnectedToAgent,
        MakingAgentConnection,
        FailedToConnectToAgent,
        SwitchingToLocalRequest
    }
}
