/*
 * Produces a comma-separated list of localised names for the effects of a ZoneEffect. Each name is
 * looked up by the effect's type name in the UI culture of the localisation manager.
 */
namespace Daltemex.Presentation.Controls
{
    using System;
    using System.Windows.Data;
    using System.Windows.Media.Effects;
    using Infralution.Localization.Wpf;
    using Daltemex.Presentation.Controls.Resources;

    public sealed class ZoneEffectConverter : IValueConverter
    {
        // Methods...
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            var zoneEffect = value as ZoneEffect;
            // A null value, or one with no effects, gives an empty string.
            if (zoneEffect == null || zoneEffect.Effects.Count == 0)
                return string.Empty;

            var names = string.Empty;
            try // avoid exception if resources are absent for the current Culture
            {
                foreach (Effect effect in zoneEffect.Effects)
                {
                    var effectTypeName = effect.GetType().Name;
                    var effectName = Resources.Effects.ResourceManager.GetString(effectTypeName, CultureManager.UICulture);

                    // Effects without a non-blank name are skipped. Two effects named Blur and
                    // Glow give Blur, Glow.
                    if (!string.IsNullOrWhiteSpace(effectName))
                    {
                        if (string.IsNullOrEmpty(names))
                            names = effectName;
                        else
                            names = $"{names}, {effectName}";
                    }
                }
            }
            catch (Exception)
            {
            }

            // If a lookup throws, the loop stops and the names gathered before it are returned.
            return names;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
