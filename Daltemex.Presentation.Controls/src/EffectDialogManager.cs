/*
 * Declares a dialog contract for creating, editing or showing effects on dependency-object
 * targets. It also declares a manager contract that updates a zone's effects and exposes an
 * IsUpdating flag beside its BeginUpdate and EndUpdate pair.
 */
using System.Windows.Media.Effects;
using System.Collections.Generic;
using Daltemex.Presentation.Zones;
using System.Windows;
using Daltemex.Presentation.Controls;
using Daltemex.Controls.Dialogs;

namespace Daltemex.Presentation.Controls
{
    public interface IEffectDialogManager
    {
        bool SelectNewEffect(out Effect newEffect);

        bool EditEffect(Effect currentEffect, out Effect newEffect);

        void ShowEffectsDialog(IEnumerable<DependencyObject> target, DependencyProperty property);
    }

    public interface IEffectManager
    {
        bool IsUpdating { get; }

        void BeginUpdate();

        void EndUpdate();

        void UpdateZoneEffects(BaseZone zone, ZoneEffect effect);
    }
}
