// Stand-in for the outside library Infralution.Localization.Wpf (not served by any registry),
// written from its callers for this suite's build: only the members the parts call.
using System;
using System.Globalization;
using System.Threading;

namespace Infralution.Localization.Wpf
{
    /// <summary>
    /// Holds the culture the user interface is shown in and tells listeners when it changes.
    /// </summary>
    public static class CultureManager
    {
        private static CultureInfo _uiCulture;

        /// <summary>
        /// Raised after <see cref="UICulture"/> has been set to another culture.
        /// </summary>
        public static event EventHandler UICultureChanged;

        /// <summary>
        /// The culture the user interface is shown in; the thread's UI culture until set.
        /// Setting it also sets the UI culture of the calling thread and its formatting culture
        /// (a specific culture for a neutral one), so default conversions follow it.
        /// </summary>
        public static CultureInfo UICulture
        {
            get
            {
                if (_uiCulture == null)
                {
                    _uiCulture = Thread.CurrentThread.CurrentUICulture;
                }
                return _uiCulture;
            }
            set
            {
                if (value == null) throw new ArgumentNullException("value");
                if (value.Equals(UICulture)) return;

                _uiCulture = value;
                Thread.CurrentThread.CurrentUICulture = value;
                Thread.CurrentThread.CurrentCulture = value.IsNeutralCulture
                    ? CultureInfo.CreateSpecificCulture(value.Name)
                    : value;

                EventHandler handler = UICultureChanged;
                if (handler != null)
                {
                    handler(null, EventArgs.Empty);
                }
            }
        }
    }
}
