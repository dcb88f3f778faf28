/*
 * Provides an editable, ordered list of effects for a modal window, with commands to add, edit,
 * remove and reorder entries and to close the window with an OK or cancel result. The window gets
 * its model through Model, which also gives the model its View; OK and Close need that View to set
 * DialogResult. Changes to SelectedEffect, and every move, re-evaluate each command's CanExecute
 * so that buttons bound to them enable and disable themselves. Effect picking and editing go
 * through SelectEffectDialog, owned by the window on top of the shared window stack.
 */
using System;
using System.Windows;
using System.Collections.Generic;
using System.Collections.ObjectModel;

using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Effects;

using Daltemex.Module;
using Daltemex.Module.ZoneModuleCommon;

using Daltemex.Presentation;
using Daltemex.Presentation.Controls;
using Daltemex.Presentation.Zones;
using Daltemex.Presentation.Containers;

using Daltemex.Controls;
using Daltemex.Controls.Commands;

namespace Daltemex.Playlists.Builder
{
    /// <summary>
    /// Interaction logic for EffectListDialog.xaml
    /// </summary>
    public partial class EffectListDialog : Window
    {
        internal EffectListModel Model
        {
            get { return DataContext as EffectListModel; }
            // Sets DataContext before View so bindings see the model, and so OK and Close can
            // later set this window's DialogResult.
            set 
            { 
                DataContext = value;
                value.View = this;
            }
        }

        public EffectListDialog()
        {
            InitializeComponent();
        }
    }

    #region EffectListModel

    internal sealed class EffectListModel : DependencyObject
    {
        DelegateCommand<Object> _AddEffectCommand;
        DelegateCommand<Object> _RemoveEffectCommand;
        DelegateCommand<Object> _EditEffectCommand;

        DelegateCommand<Object> _MoveUpCommand;
        DelegateCommand<Object> _MoveDownCommand;

        DelegateCommand<Object> _CloseCommand;
        DelegateCommand<Object> _OKCommand;

        Stack<Window> _WindowStack;

        /// <summary>
        /// The default collection in the metadata is one instance shared by every model, so the
        /// constructor assigns a fresh collection to each model.
        /// </summary>
        public static readonly DependencyProperty EffectsProperty = DependencyProperty.Register("Effects", typeof(ObservableCollection<Effect>),
            typeof(EffectListModel), new UIPropertyMetadata(new ObservableCollection<Effect>()));
        public static readonly DependencyProperty SelectedEffectProperty = DependencyProperty.Register("SelectedEffect", typeof(Effect),
            typeof(EffectListModel), new UIPropertyMetadata(null, SelectedEffectPropertyChanged));

        public System.Windows.Input.ICommand AddEffectCommand { get { return _AddEffectCommand; } }
        public System.Windows.Input.ICommand RemoveEffectCommand { get { return _RemoveEffectCommand; } }
        public System.Windows.Input.ICommand EditEffectCommand { get { return _EditEffectCommand; } }
        public System.Windows.Input.ICommand MoveUpCommand { get { return _MoveUpCommand; } }
        public System.Windows.Input.ICommand MoveDownCommand { get { return _MoveDownCommand; } }
        public System.Windows.Input.ICommand OkCommand { get { return _OKCommand; } }
        public System.Windows.Input.ICommand CloseCommand { get { return _CloseCommand; } }

        public Window View { get; set; }

        public ObservableCollection<Effect> Effects
        {
            get { return (ObservableCollection<Effect>)GetValue(EffectsProperty); }
            set { SetValue(EffectsProperty, value); }
        }

        public Effect SelectedEffect
        {
            get { return (Effect)GetValue(SelectedEffectProperty); }
            set { SetValue(SelectedEffectProperty, value); }
        }

        /// <summary>
        /// Copies the effects from the ZoneEffect into a new collection rather than binding to
        /// effects.Effects; a null ZoneEffect gives an empty list.
        /// </summary>
        public EffectListModel(ZoneEffect effects, Stack<Window> _windowStack)
        {
            _WindowStack = _windowStack;
            Effects = new ObservableCollection<Effect>();

            // Populate the list
            if (effects != null)
            {
                foreach (Effect e in effects.Effects)
                    Effects.Add(e);
            }

            // Finally, initialize the commands
            _AddEffectCommand = new DelegateCommand<Object>(o => AddEffect());
            // Remove and Edit are enabled only while an effect is selected; Add, OK and Close are
            // always enabled.
            _RemoveEffectCommand = new DelegateCommand<Object>(o => RemoveEffect(), o => SelectedEffect != null );
            _EditEffectCommand = new DelegateCommand<Object>(o => EditEffect(), o => SelectedEffect != null);

            _MoveUpCommand = new DelegateCommand<Object>(o => MoveUp(), o => CanMoveUp());
            _MoveDownCommand = new DelegateCommand<Object>(o => MoveDown(), o => CanMoveDown());

            _CloseCommand = new DelegateCommand<Object>(o => ClosedPressed());
            _OKCommand = new DelegateCommand<Object>(o => OkPressed());
        }

        /// <summary>
        /// Setting DialogResult on a window shown with ShowDialog closes it; false reports cancel
        /// to the caller.
        /// </summary>
        private void ClosedPressed()
        {
            View.DialogResult = false;
        }

        private void OkPressed()
        {
            View.DialogResult = true;
        }

        /// <summary>
        /// Static callback from the dependency property system; it runs after SelectedEffect takes
        /// a new value.
        /// </summary>
        private static void SelectedEffectPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            EffectListModel model = (EffectListModel)d;
            model.RefreshCommands();
        }

        private void RefreshCommands()
        {
            _AddEffectCommand.RaiseCanExecuteChanged();
            _EditEffectCommand.RaiseCanExecuteChanged();
            _RemoveEffectCommand.RaiseCanExecuteChanged();
            _MoveDownCommand.RaiseCanExecuteChanged();
            _MoveUpCommand.RaiseCanExecuteChanged();
        }

        /// <summary>
        /// Appends the chosen effect at the end and selects it; nothing changes if the dialog is
        /// cancelled.
        /// </summary>
        private void AddEffect()
        {
            // Select the newly created Effect.
            Effect effect;
            if (SelectNewEffect(out effect))
            {
                Effects.Add(effect);
                SelectedEffect = effect;
            }
        }

        private bool SelectNewEffect(out Effect newEffect)
        {
            SelectEffectDialog dlg = new SelectEffectDialog(_WindowStack.Peek());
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
        /// Shows the selection dialog preloaded with currentEffect and returns its selection when
        /// the dialog result is true; otherwise newEffect is null.
        /// </summary>
        public bool EditEffect(Effect currentEffect, out Effect newEffect)
        {
            SelectEffectDialog dlg = new SelectEffectDialog(_WindowStack.Peek());
            dlg.ExistingEffect = currentEffect;
            dlg.ShowDialog();
            if (dlg.DialogResult)
            {
                newEffect = dlg.SelectedEffect;
                return true;
            }

            newEffect = null;
            return false;
        }

        private void RemoveEffect()
        {
            // Removes the selected effect and selects the one before it. Example: with four
            // effects and index 2 selected, the effect now at index 1 is selected; removing index
            // 0 selects the new first effect.
            if (SelectedEffect == null)
                return;
            // Before removing the selected Effect find
            // the index of the Effect to determine the new
            // selected object.
            int index = int.MaxValue;
            for (int i = 0; i < Effects.Count; ++i)
            {
                Effect e = Effects[i];
                if (SelectedEffect == e)
                {
                    index = i;
                    Effects.Remove(e);		// Remove from the list.
                    break;
                }
            }
            // Select a neighbouring Effect object.
            if (Effects.Count > 0 && index != int.MaxValue)
                SelectedEffect = Effects[index > 0 ? index - 1 : 0];
            else
                SelectedEffect = null;
        }

        private void EditEffect()
        {
            if (SelectedEffect == null)
                return;
            Effect existingEffect = this.SelectedEffect;  // cache the selection
            Effect newEffect;
            // The edited effect replaces the original at the same position; if the cached effect
            // is no longer in the list, IndexOf gives -1 and nothing is replaced.
            if (EditEffect(existingEffect, out newEffect))
            {
                int index = Effects.IndexOf(existingEffect);
                if (index != -1)
                {
                    Effects[index] = newEffect;
                    SelectedEffect = newEffect;
                }
            }
        }

        /// <summary>
        /// True only when the selected effect is in the list and not first; false when nothing is
        /// selected or the list is empty.
        /// </summary>
        private bool CanMoveUp()
        {
            // Move applies to selected Effect that is not the first Effect.
            bool canMove = false;
            for (int i = 0; i < Effects.Count; ++i)
            {
                if (SelectedEffect == Effects[i])
                {
                    canMove = (i > 0);
                    break;
                }
            }
            return canMove;
        }

        private bool CanMoveDown()
        {
            bool canMove = false;
            for (int i = 0; i < Effects.Count; ++i)
            {
                if (SelectedEffect == Effects[i])
                {
                    // True only when the selected effect is in the list and not last; a
                    // single-item list gives false both ways.
                    canMove = (i < Effects.Count - 1);
                    break;
                }
            }
            return canMove;
        }

        private void MoveUp()
        {
            // Starting at 1 skips the first item, which cannot move up. After the move the
            // selected effect sits at i-1, so later passes do not match it again.
            for (int i = 1; i < Effects.Count; ++i)
            {
                if (SelectedEffect == Effects[i])
                {
                    Effects.Move(i, i - 1);
                }
            }
            // Moving does not change SelectedEffect, so the change callback does not fire;
            // CanExecute is refreshed here instead.
            RefreshCommands();
        }

        private void MoveDown()
        {
            if (SelectedEffect == null)
                return;
            // Starting at Count-2 skips the last item and scans downward, so the effect just moved
            // to i+1 is not met again.
            for (int i = Effects.Count - 2; i >= 0; --i)
            {
                if (SelectedEffect == Effects[i])
                {
                    Effects.Move(i, i + 1);
                }
            }
            RefreshCommands();
        }
    }

    #endregion  // EffectListModel
}
