namespace CustomBootstrapperShared
{
    /// <summary>
    /// The wizard stages the single-client bootstrapper shows after its welcome page.
    /// </summary>
    public static class Constants
    {
        public const InstallStage EulaStage = InstallStage.LicenseAgreement;

        public const InstallStage ComponentsStage = InstallStage.ComponentSelection;

        public const InstallStage FinishStage = InstallStage.Done;
    }
}
