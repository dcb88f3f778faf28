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
        Done
    }
}
