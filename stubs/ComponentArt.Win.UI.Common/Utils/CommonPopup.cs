// Stand-in for the ComponentArt popup (ComponentArt.Win.UI.Utils.CommonPopup): a WPF popup, and whether
// the application runs in limited trust (a browser application). Written from part 003's callers.
using System.Windows.Controls.Primitives;
using System.Windows.Interop;

namespace ComponentArt.Win.UI.Utils
{
    public class CommonPopup : Popup
    {
        /// <summary>True in a browser-hosted (partial trust) application, where screen positions are not available.</summary>
        public static bool IsLimitedTrust
        {
            get { return BrowserInteropHelper.IsBrowserHosted; }
        }
    }
}
