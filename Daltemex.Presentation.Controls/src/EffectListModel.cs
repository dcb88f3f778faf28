namespace Daltemex.Presentation.Controls
{
    using Daltemex.Controls.Commands;
    using Daltemex.Presentation.Zones;
    using System;
    using System.Collections;
    using System.Linq;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Windows;
    using System.Windows.Input;
    using System.Windows.Media.Effects;

    /// <summary>
    /// Model to support the Zone Effect List and Edit visuals.
    /// </summary>
    public sealed class EffectListModel : DependencyObject
    {
        #region Private Members

        private DependencyProperty _EffectProperty;
        private DelegateCommand<object> _AddEffectCommand;
        private DelegateCommand<object> _RemoveEffectCommand;
        private DelegateCommand<object> _EditEffectCommand;
        private DelegateCommand<object> _MoveUpCommand;
        private DelegateCommand<object> _MoveDownCommand;
        private DelegateCommand<object> _CloseCommand;
        private DelegateCommand<object> _OKCommand;

        private Stack<Window> _WindowStack;

        #endregion

        #region Public Members

        /// <summary>
        /// Gets AddEffectCommand
        /// </summary>
        public ICommand AddEffectCommand
        {
            get { return _AddEffectCommand; }
        }

        /// <summary>
        /// Gets RemoveEffectCommand
        /// </summary>
        public ICommand RemoveEffectCommand
        {
            get { return _RemoveEffectCommand; }
        }

        /// <summary>
        /// Gets EditEffectCommand
        /// </summary>
        public ICommand EditEffectCommand
        {
            get { return _EditEffectCommand; }
        }

        /// <summary>
        /// Gets MoveUpCommand
        /// </summary>
        public ICommand MoveUpCommand
        {
            get { return _MoveUpCommand; }
        }

        /// <summary>
        /// Gets MoveDownCommand
        /// </summary>
        public ICommand MoveDownCommand
        {
            get { return _MoveDownCommand; }
        }

        /// <summary>
        /// Gets OkCommand
        /// </summary>
        public ICommand OkCommand
        {
            get { return _OKCommand; }
        }

        /// <summary>
        /// Gets CloseCommand
        /// </summary>
        public ICommand CloseCommand
        {
            get { return _CloseCommand; }
        }

        /// <summary>
        /// Gets or sets View
        /// </summary>
        public Window View { get; set; }

        /// <summary>
        /// Gets or sets ZoneEffectProperty
        /// </summary>
        public DependencyProperty ZoneEffectProperty { get; set; }

        /// <summary>
        /// Gets or sets Manager
        /// </summary>
        public IEffectManager Manager { get; set; }

        #endregion

        #region Dependency Props

        /// <summary>
        /// Effects Property
        /// </summary>
        public static readonly DependencyProperty EffectsProperty = DependencyProperty.Register("Effects",
            typeof(ObservableCollection<Effect>),
            (typeof(EffectListModel)),
            new UIPropertyMetadata(new ObservableCollection<Effect>()));

        /// <summary>
        /// Sets or gets Effects.
        /// </summary>
        public ObservableCollection<Effect> Effects
        {
            get { return (ObservableCollection<Effect>)GetValue(EffectsProperty); }
            set { SetValue(EffectsProperty, value); }
        }

        /// <summary>
        /// Items Property
        /// </summary>
        public static readonly DependencyProperty ItemsProperty =
            DependencyProperty.Register("Items", typeof(IEnumerable<DependencyObject>),
            typeof(EffectListModel), new UIPropertyMetadata(new DependencyObject[] { }));

        public IEnumerable<DependencyObject> Items
        {
            get { return (IEnumerable<DependencyObject>)GetValue(ItemsProperty); }
            set { SetValue(ItemsProperty, value); }
        }

        /// <summary>
        /// SelectedEffect Property
        /// </summary>
        public static readonly DependencyProperty SelectedEffectProperty = DependencyProperty.Register(
           "SelectedEffect",
           typeof(Effect),
           typeof(EffectListModel),
           new UIPropertyMetadata(null, SelectedEffectPropertyChanged));

        /// <summary>
        /// Sets or gets SelectedEffect.
        /// </summary>
        public Effect SelectedEffect
        {
            get { return (Effect)GetValue(SelectedEffectProperty); }
            set { SetValue(SelectedEffectProperty, value); }
        }

        #endregion

        #region Constructor

        /// <summary>
        /// Copies the incoming effects into a fresh collection, so adding, removing or reordering
        /// here never touches the list held by the passed ZoneEffect. A null ZoneEffect gives an
        /// empty list.
        /// </summary>
        public EffectListModel(ZoneEffect effects, Stack<Window> _windowStack)
        {
            _WindowStack = _windowStack;
            
            // set our observable collection to the input effects.
            Effects = new ObservableCollection<Effect>();

            if (effects != null)
            {
                foreach (var effect in effects.Effects)
                {
                    Effects.Add(effect);
                }
            }

            _AddEffectCommand = new DelegateCommand<object>(o => AddEffect());
            // Remove and Edit are enabled only while an effect is selected. RefreshCommands
            // re-evaluates this whenever SelectedEffect changes.
            _RemoveEffectCommand = new DelegateCommand<object>(o => RemoveEffect(), o =>
            {
                return SelectedEffect != null;
            });
            _EditEffectCommand = new DelegateCommand<object>(o => EditEffect(), o =>
            {
                return SelectedEffect != null;
            });
            // Move Up and Move Down are enabled only when the selected effect has a neighbour in
            // that direction.
            _MoveUpCommand = new DelegateCommand<object>(o => MoveUp(), o => CanMoveUp());
            _MoveDownCommand = new DelegateCommand<object>(o => MoveDown(), o => CanMoveDown());
            _CloseCommand = new DelegateCommand<object>(o => ClosedPressed());
            _OKCommand = new DelegateCommand<object>(o => OkPressed());
        }
        #endregion

        /// <summary>
        /// Called when action on a model configures it for editing and the effects for all items
        /// need to be updated.
        /// </summary>
        public void PrepareForEditing()
        {
            // Pushes the current effect list to every item in Items right away, so all zones start
            // out with identical effects.
            UpdateZonesEffects();
        }

        /// <summary>
        /// Shows the edit effect dialog and populates it with the effect of interest.
        /// </summary>
        /// <param name="currentEffect">The current effect to edit.</param>
        /// <param name="newEffect">Gets or sets the out value.</param>
        /// <returns>True if edit was successful, false otherwise.</returns>
        public bool EditEffect(Effect currentEffect, out Effect newEffect)
        {
            // The dialog is owned by the application main window, not by View. The caller only
            // gets an effect back when the dialog returns true.
            var dlg = new SelectEffectDialog(Application.Current.MainWindow)
            {
                Title = Resources.Effects.ModifyEffectTitle,
                ExistingEffect = currentEffect
            };

            dlg.ShowDialog();
            if (dlg.DialogResult)
            {
                newEffect = dlg.SelectedEffect;
                return true;
            }

            newEffect = null;
            return false;
        }

        /// <summary>
        /// Populates the effect list from an input collection of zone effects.
        /// </summary>
        /// <param name="effects">The input effects.</param>
        /// <param name="singleEditableZoneEffect">The filled list of effects that can be edited.</param>
        /// <returns>True if all effect selections are identical, false otherwise.</returns>
        public static bool TryGetEffectList(IEnumerable<ZoneEffect> effects, out ZoneEffect singleEditableZoneEffect)
        {
            singleEditableZoneEffect = null;
            if (effects != null)
            {
                var model = effects.FirstOrDefault();
                if (model != null && model.Effects != null)
                {
                    foreach (var effect in effects)
                    {
                        // This compares references, so the first element is skipped and duplicate
                        // references to it are skipped too.
                        if (effect != model)
                        {
                            if (effect == null || effect.Effects == null || effect.Effects.Count != model.Effects.Count || effect.GetType() != model.GetType())
                                return false;
                            for (var i = 0; i < effect.Effects.Count; i++)
                            {
                                var effectA = effect.Effects[i];
                                var effectB = model.Effects[i];
                                // Only types are compared, position by position. Parameter values
                                // may differ between zones. For example, [Blur, Shadow] matches
                                // [Blur, Shadow] but not [Shadow, Blur].
                                if (effectA == null || effectA.GetType() != effectB.GetType())
                                    return false;
                            }
                        }
                    }
                }
                if (model != null)
                {
                    singleEditableZoneEffect = model.Clone();
                }
                else
                {
                    singleEditableZoneEffect = new ZoneEffect();
                }
            }
            return true;
        }

        /// <summary>
        /// Event handler for selected effect property changed. This in turn raises command can execute.
        /// </summary>
        /// <param name="d">The dependency object.</param>
        /// <param name="e">The dependency property changed event args.</param>
        private static void SelectedEffectPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // update command availability
            ((EffectListModel)d).RefreshCommands();
        }

        /// <summary>
        /// General handler for close commands causes the dialog to be closed with
        /// a cancel status.
        /// </summary>
        private void ClosedPressed()
        {
            View.DialogResult = false;
        }

        /// <summary>
        /// General handler for Ok command. Causes the dialog to be closed with a successful result.
        /// </summary>
        private void OkPressed()
        {
            View.DialogResult = true;
        }

        /// <summary>
        /// Helper to refresh all commands.
        /// </summary>
        private void RefreshCommands()
        {
            // Must run after every selection or order change, or the bound buttons keep a stale
            // enabled state.
            _AddEffectCommand.RaiseCanExecuteChanged();
            _EditEffectCommand.RaiseCanExecuteChanged();
            _RemoveEffectCommand.RaiseCanExecuteChanged();
            _MoveDownCommand.RaiseCanExecuteChanged();
            _MoveUpCommand.RaiseCanExecuteChanged();
        }

        /// <summary>
        /// Add an effect command handler.
        /// </summary>
        private void AddEffect()
        {
            Effect newEffect;
            if (SelectNewEffect(out newEffect))
            {
                Effects.Add(newEffect);
                SelectedEffect = newEffect;
                // Manager must be set before any change reaches this point while Items is
                // non-null.
                UpdateZonesEffects();
            }
        }

        /// <summary>
        /// Called when the effects collection has changed and the ZoneProperty needs to be updated
        /// to match.
        /// </summary>
        private void UpdateZonesEffects()
        {
            if (Items != null)
            {
                // Opens a batch only when none is already open, and closes only the batch it
                // opened. This lets an outer batch group these zone updates with other changes.
                bool updating = !Manager.IsUpdating;
                if (updating)
                {
                    Manager.BeginUpdate();
                }
                foreach (var item in Items)
                {
                    ZoneEffect effect;
                    // A fresh ZoneEffect is built for each item, so zones never share one
                    // container. They do share the Effect instances. An empty list is sent as null
                    // rather than as an empty ZoneEffect.
                    if (Effects != null && Effects.Count > 0)
                    {
                        effect = new ZoneEffect();
                        foreach (var curEffect in Effects)
                        {
                            effect.Effects.Add(curEffect);
                        }
                    }
                    else
                    {
                        effect = null;
                    }
                    // Items that are not BaseZone are passed as null.
                    Manager.UpdateZoneEffects(item as BaseZone, effect);
                }
                if (updating)
                {
                    Manager.EndUpdate();
                }
            }
        }

        /// <summary>
        /// Invokes the add effect dialog.
        /// </summary>
        /// <param name="newEffect">Gets or sets the output parameter.</param>
        /// <returns>True if a new selection was made, false otherwise.</returns>
        private bool SelectNewEffect(out Effect newEffect)
        {
            var dlg = new SelectEffectDialog(Application.Current.MainWindow);

            dlg.ShowDialog(); 
            if (dlg.DialogResult)
            {
                newEffect = dlg.SelectedEffect;
                return true;
            }

            newEffect = null;
            return false;
        }

        /// <summary>
        /// Remove effect command handler.
        /// </summary>
        private void RemoveEffect()
        {
            if (SelectedEffect == null)
            {
                return;
            }

            // int.MaxValue marks "not found", so the selection is only moved when the selected
            // effect was actually in the list.
            var index = int.MaxValue;

            for (var i = 0; i < Effects.Count; i++)
            {
                var effect = Effects[i];
                if (SelectedEffect == effect)
                {
                    index = i;
                    Effects.Remove(effect);
                    break;
                }
            }

            if (Effects.Count > 0 && index != int.MaxValue)
            {
                // Selects the previous neighbour, or the new first item when index 0 was removed.
                // For example, removing index 2 from 4 effects selects index 1.
                SelectedEffect = Effects[index > 0 ? index - 1 : 0];
            }

            // This runs unconditionally, so the neighbour selection above is always cleared again
            // and the list ends up with no selection.
            SelectedEffect = null;
            UpdateZonesEffects();
        }

        /// <summary>
        /// Edit effect command handler.
        /// </summary>
        private void EditEffect()
        {
            if (SelectedEffect == null)
            {
                return;
            }

            var currentEffect = SelectedEffect;
            Effect newEffect;
            if (EditEffect(currentEffect, out newEffect))
            {
                // The replacement keeps the position of the edited effect. If the effect is no
                // longer in the list, nothing is replaced, but the zones are still updated.
                int i = Effects.IndexOf(currentEffect);
                if(i!=-1)
                {
                    Effects[i] = newEffect;
                    SelectedEffect = newEffect;
                }
                UpdateZonesEffects();
            }
        }

        /// <summary>
        /// Determines if there is an upper for an effect that is selected.
        /// If the selection is null there is no effect.
        /// </summary>
        /// <returns>True if the has an upper place, false otherwise.</returns>
        private bool CanMoveUp()
        {
            var hasEffect = false;
            for (var i = 0; i < Effects.Count; i++)
            {
                if (SelectedEffect == Effects[i])
                {
                    hasEffect = i > 0;
                    break;
                }
            }

            return hasEffect;
        }

        /// <summary>
        /// Determines if there is an lower for an effect that is selected.
        /// If the selection is null there is no effect.
        /// </summary>
        /// <returns>True if the selected effect has a lower place, false otherwise.</returns>
        private bool CanMoveDown()
        {
            var hasEffect = false;
            for (var i = 0; i < Effects.Count; i++)
            {
                if (SelectedEffect == Effects[i])
                {
                    hasEffect = i < Effects.Count - 1;
                    break;
                }
            }

            return hasEffect;
        }

        /// <summary>
        /// Move an effect up.
        /// </summary>
        private void MoveUp()
        {
            // Starts at 1 because the first effect cannot move up. The loop does not break, so the
            // moved item lands at i-1 and is not visited again.
            for (var i = 1; i < Effects.Count; i++)
            {
                if (SelectedEffect == Effects[i])
                {
                    Effects.Move(i, i - 1);
                }
            }

            UpdateZonesEffects();
            RefreshCommands();
        }

        /// <summary>
        /// Move an effect down.
        /// </summary>
        private void MoveDown()
        {
            if (SelectedEffect == null)
            {
                return;
            }

            // Walks downward from the second-to-last item, so the item just moved to i+1 is never
            // revisited and moved twice.
            for (var i = Effects.Count - 2; i >= 0; i--)
            {
                if (SelectedEffect == Effects[i])
                {
                    Effects.Move(i, i + 1);
                }
            }
            UpdateZonesEffects();
            RefreshCommands();
        }
    }
}
