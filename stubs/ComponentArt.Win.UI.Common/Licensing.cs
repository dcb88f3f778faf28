// Stand-in for the ComponentArt licence check (ComponentArt.Win.UI.Licensing). It grants nothing: no
// licence is ever found valid, so every control that verifies its licence is treated as unlicensed.
// Written from part 003's callers.
using System.Diagnostics;
using System.Windows;

namespace ComponentArt.Win.UI
{
    public static class Licensing
    {
        /// <summary>Checks the control's licence; none is valid, so the control is told it is unlicensed.</summary>
        public static void VerifyLicense(IControl control)
        {
            if (!IsLicensed(control))
                control.TreatAsUnlicensed();
        }

        static bool IsLicensed(IControl control)
        {
            return false;
        }

        /// <summary>Reports that the control runs unlicensed.</summary>
        public static void ShowWarning(DependencyObject control)
        {
            Trace.TraceWarning("{0}: no valid ComponentArt licence.", control.GetType().FullName);
        }
    }
}
