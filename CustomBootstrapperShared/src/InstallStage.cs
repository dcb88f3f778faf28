namespace CustomBootstrapperShared
{
    /// <summary>
    /// Wizard steps. Welcome has one stage per product or Moxie edition.
    /// </summary>
    public enum InstallStage
    {
        WelcomePlayer,
        WelcomeStudio,
        WelcomeMoxieEnterprise,
        WelcomeMoxieCommercial,
        LicenseAgreement,
        ComponentSelection,
        Installation,
        Progress,
        Done,
        // The names the suite's bootstrapper (080) gives the same stages.
        Eula = LicenseAgreement,
        Install = Installation
    }
}
