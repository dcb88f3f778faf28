// Stand-in for the layout engine's web automation steps (Daltemex.Presentation.Zones.Resources.Web.Automation): the names the designers use.
namespace Daltemex.Presentation.Zones.Resources.Web.Automation
{
    public enum WebAutomationAction
    {
        Check,
        Click,
        EnterText,
        Select,
        Uncheck,
        WaitForPageLoad,
    }

    public enum WebAutomationMethod
    {
    }
}
