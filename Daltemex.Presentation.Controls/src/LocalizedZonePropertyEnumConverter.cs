/*
 * Passes the ZoneProperties resource manager to ResourceEnumConverter, so values of the given enum
 * type get localized text.
 */
using System;
using Infralution.Localization.Wpf;
using Daltemex.Presentation.Controls.ZoneResources;

namespace Daltemex.Presentation.Controls
{
	public class LocalizedZonePropertyEnumConverter : ResourceEnumConverter
	{
        public LocalizedZonePropertyEnumConverter(Type type)
            : base(type, ZoneProperties.ResourceManager)
        {}
	}
}
