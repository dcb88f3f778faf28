// Stand-in for the outside library Infralution.Localization.Wpf (not served by any registry),
// written from its callers for this suite's build: only the members the parts call.
using System;

namespace Infralution.Localization.Wpf
{
    /// <summary>
    /// The enum converter named by a [TypeConverter] attribute on an enum: the enum's own
    /// assembly carries no text resources for it here, so each value shows its name.
    /// </summary>
    public class LocalizedEnumConverter : ResourceEnumConverter
    {
        public LocalizedEnumConverter(Type type)
            : base(type, null)
        {
        }
    }
}
