/*
 * The base MimicEnumsTypeConverter performs the conversion; this subclass only fixes its enum
 * domain to "Backbone".
 */
using Daltemex.Data;
using Daltemex.Mimic.GraphyMimic;

using Localized;
using Daltemex.BackboneShared.Localized;

namespace Daltemex.Controls.Dialogs
{
    public class ReferenceTypeToTypeNameConverter : MimicEnumsTypeConverter
    {
        protected override string EnumDomain()
        {
            return "Backbone";
        }
    }
}
