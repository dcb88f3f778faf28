/*
 * Edits a list of rule rows in a WPF window; each LogicExpression row holds a source (VariableA),
 * a comparer token (Evaluator), a target (VariableB), bracket counts and an AND/OR continuation.
 * Handlers read and write the row at _SelectedIndex, and selecting a row rebuilds the editors from
 * it with _ListBoxSelecting set, so their change handlers do not write back. The target menu,
 * comparers and inline editor follow _SourceItemSelection, so a source is chosen before a target.
 * Edits restart a one-second timer that parses the rows and enables OK only on success; Copy and
 * Paste exchange rows as XML rooted at "rules".
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Imaging;
using Daltemex.Common;
using Daltemex.Controls;
using Daltemex.Data;
using Daltemex.Moxie.ImageResources;
using Daltemex.Playlists.Builder.Properties;
using Daltemex.Playlists.Builder.Util;
using Daltemex.Presentation.Playlists;
using System.Windows.Input;
using System.Windows.Threading;
using System.Windows.Media;
using System.Windows.Interop;
using Microsoft.Win32;
using System.Xml.Linq;
using System.Threading;

namespace Daltemex.Playlists.Builder
{
    public partial class LogicEditDialog : Window
    {
        #region Construction and Initialization

        /// <summary>
        /// Dialog-level bracket counters, read by CheckDeleteBrackets to enable or disable the
        /// delete-bracket buttons and zeroed by InitializeEditors. The bracket counts that reach
        /// the filter are each row's own OpenBrackets and ClosedBrackets.
        /// </summary>
        int _LeftBrackets, _RightBrackets;

        /// <summary>
        /// The inline editor currently hosted in TargetSplitPanel, or null while the plain caption
        /// is shown. SetNewTargetSplitButtonState removes it before installing another, and
        /// TargetButtonClick swallows clicks while it is set, so the menu does not open over an
        /// active editor.
        /// </summary>
        public UIElement CurrentEditor { get; set; }

        /// <summary>
        /// Guard set during programmatic refreshes (row selection, new row, delete). While it is
        /// true, value handlers skip writing into the row and ExpressionWasModified returns early,
        /// so rebuilding the editors does not mark the dialog modified.
        /// </summary>
        bool _ListBoxSelecting;
        /// <summary>
        /// Re-entrancy guard for ExpressionList_SelectionChanged while it restores a selection that
        /// WPF cleared.
        /// </summary>
        bool _ListBoxSelectionLost;
        /// <summary>
        /// The pending validation timer, or null when none is scheduled. ValidationTimerStart
        /// replaces the reference each time, so ValidationTimerStop must run first to unhook the
        /// old one.
        /// </summary>
        DispatcherTimer _ValidationTimer;
        /// <summary>
        /// The menu item last chosen as the source. Its ValueType picks the comparer set, the
        /// target menu entries and the inline editor, and its Format feeds the choice editor. It
        /// stays null until a source is chosen, and several methods read it without a null check.
        /// </summary>
        LogicMenuItem _SourceItemSelection;
        /// <summary>
        /// Index into _Expressions of the row being edited. It starts at -1, so the first
        /// InitializeNewLine lands on row 0; almost every handler indexes _Expressions with it, so
        /// it must stay within range whenever the user can act.
        /// </summary>
        int _SelectedIndex = -1;
        /// <summary>
        /// When true, the ThisItem and PreviousItem entries are left out of both the source menu
        /// and the target menu.
        /// </summary>
        bool _IsPlaylist = false;

        /// <summary>
        /// Set to true by edits, deletes, clears, pastes and the Copy button; EditorSetup resets it
        /// to false after loading the incoming rows.
        /// </summary>
        public bool Modified { get; set; }
        /// <summary>
        /// The working rows in localized form, bound to ExpressionList. PasteExpresssion replaces
        /// this reference with a new collection and rebinds the list.
        /// </summary>
        ObservableCollection<LogicExpression> _Expressions;
        /// <summary>
        /// Every read returns a converted, de-localized copy; edits to the returned collection do
        /// not reach the dialog's rows.
        /// </summary>
        public ObservableCollection<LogicExpression> Expressions { get { return ExpressionHelper.ConvertLocalizedExpressions(_Expressions); } }

        /// <summary>
        /// Supplies MetaDataStorage for the menu loaders and the server passed to the data-source
        /// dialog. EditorSetup sets it before Window_Loaded builds the menus that need it.
        /// </summary>
        public LocalBackboneServer LocalServer { get; set; }

        /// <summary>
        /// These expose the Items of the source button, the comparer list and the target button;
        /// SourceItems and TargetItems are compared by reference in AppendPlayerMetaDataMenu to
        /// tell which menu is being filled.
        /// </summary>
        public ItemCollection SourceItems { get { return SourceSplitButton.Items; } }
        public ItemCollection ComparerItems { get { return ComparerBtn.Items; } }
        public ItemCollection TargetItems { get { return TargetSplitButton.Items; } }

        /// <summary>
        /// Selects the comparer set offered by InitializeEvaluatorCombo. SingleChoice has no case
        /// of its own there, so it receives the default set of eight comparers.
        /// </summary>
        public enum ComparerTypeEnum { Default, Choice, SingleChoice, boolean, NonString, DateDayChoice }

        /// <summary>
        /// Builds the dialog with a WPF owner. A null owner falls back to the application's main
        /// window when one exists; otherwise the dialog has no owner. The icon is loaded from the
        /// application pack URI before EditorSetup copies the rows.
        /// </summary>
        public LogicEditDialog(Window owner, LocalBackboneServer localServer, ObservableCollection<LogicExpression> expressions, bool isPlaylist)
        {
            this.InitializeComponent();
            if (owner == null)
            {
                if (Application.Current.MainWindow != null)
                {
                    this.Owner = Application.Current.MainWindow;
                }
            }
            else
                this.Owner = owner;

            Uri uri = new Uri("pack://application:,,,/Studio.ico", UriKind.RelativeOrAbsolute);
            Icon = BitmapFrame.Create(uri);

            _IsPlaylist = isPlaylist;
            EditorSetup(localServer, expressions);
        }

        /// <summary>
        /// Builds the dialog with a native window handle as owner, set through WindowInteropHelper.
        /// This path sets no window icon; the rest of the setup matches the other constructor.
        /// </summary>
        public LogicEditDialog(IntPtr ownerWindowHandle, LocalBackboneServer localServer, ObservableCollection<LogicExpression> expressions, bool isPlaylist)
        {
            this.InitializeComponent();
            var helper = new WindowInteropHelper(this);
            helper.Owner = ownerWindowHandle;

            _IsPlaylist = isPlaylist;
            EditorSetup(localServer, expressions);
        }

        /// <summary>
        /// Prepares the working rows: a null input gives an empty list, otherwise the rows are
        /// transferred, then localized and bound to the list. The validation timer is started so OK
        /// gets its enabled state about a second after opening. Modified is reset before
        /// ExpressionWasModified runs, which only sets it again when the list already has a
        /// selected row.
        /// </summary>
        private void EditorSetup(LocalBackboneServer localServer, ObservableCollection<LogicExpression> expressions)
        {
            if (expressions == null)
            {
                _Expressions = new ObservableCollection<LogicExpression>();
            }
            else
            {
                _Expressions = ExpressionHelper.TransferExpressions(expressions);
            }

            // The handler is attached to the transferred collection, before it is replaced by the
            // localized one.
            _Expressions.CollectionChanged += _Expressions_CollectionChanged;

            // The reference now points at the localized collection, and that is what the list
            // binds to and every handler edits.
            _Expressions = ExpressionHelper.LocalizeExpressions(_Expressions);

            ExpressionList.DataContext = _Expressions;

            ValidationTimerStart();

            Modified = false;

            this.Title = Properties.Resources.RuleBuilder;
            LocalServer = localServer;

            ExpressionWasModified();

            // Registers Copy and Paste on the window so the commands work from the list's context
            // menu and from keyboard shortcuts routed to the window.
            InitializeCommands(this);
        }

        /// <summary>
        /// Runs after InitializeAndOrCombo in Window_Loaded, so the combo's initial SelectedIndex =
        /// 0 does not reach cbAndOr_SelectionChanged while _SelectedIndex is still -1 and no row
        /// exists.
        /// </summary>
        void InitializeComboChangeEvent()
        {
            cbAndOr.SelectionChanged += new SelectionChangedEventHandler(cbAndOr_SelectionChanged);
        }

        /// <summary>
        /// Writes the chosen continuation into the current row. Choosing the blank entry stores an
        /// empty string. For example, with three rows and row 2 selected, choosing Or stores it on
        /// row 2 and then InitializeNewLine appends row 3 and selects it.
        /// AndOrComboSelectionChanged also runs for the same change.
        /// </summary>
        void cbAndOr_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (!_ListBoxSelecting)
            {
                // _SelectedIndex must be a valid row here. This handler runs only after
                // Window_Loaded has created or selected a row.
                LogicExpression exp = _Expressions[_SelectedIndex];

                if (exp != null && e.AddedItems.Count > 0)
                {
                    exp.ContinuationANDOR = e.AddedItems[0].ToString();
                }

                ExpressionWasModified();

                // Setting AND/OR on the last row starts a new empty row after it, so a
                // continuation always has a row to continue into.
                if (_SelectedIndex == _Expressions.Count - 1)
                    InitializeNewLine();
            }
        }

        /// <summary>
        /// Builds the dialog's controls in dependency order: the AND/OR entries before their
        /// row-writing handler, the source menu (which needs LocalServer) before any row is
        /// selected, and finally the first row, whose selection builds the editors.
        /// </summary>
        void Window_Loaded(object sender, RoutedEventArgs e)
        {
            this.InitializeAndOrCombo();

            this.InitializeComboChangeEvent();

            this.InitializeSourceSplitButton();

            InitializeEditList();
        }

        /// <summary>
        /// An empty list gets a new blank row through InitializeNewLine, which moves _SelectedIndex
        /// from -1 to 0. Otherwise selecting index 0 raises ExpressionList_SelectionChanged, which
        /// sets _SelectedIndex and builds the editors from that row.
        /// </summary>
        private void InitializeEditList()
        {
            if (_Expressions.Count == 0)
            {
                this.InitializeNewLine();
            }
            else
            {
                ExpressionList.SelectedIndex = 0;
            }
        }

        /// <summary>
        /// The min and max buttons are removed each time the window becomes visible.
        /// </summary>
        void Window_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (this.Visibility == Visibility.Visible)
            {
                WindowHelper.RemoveMinMax(this);
            }
        }

        /// <summary>
        /// The entries are blank, And, Or in that order; index 0 means no continuation, and
        /// InitializeEditors relies on that when it resets the combo to 0.
        /// </summary>
        void InitializeAndOrCombo()
        {
            this.cbAndOr.Items.Add("");
            this.cbAndOr.Items.Add(Properties.Resources.And);
            this.cbAndOr.Items.Add(Properties.Resources.Or);

            this.cbAndOr.SelectionChanged += new SelectionChangedEventHandler(this.AndOrComboSelectionChanged);

            this.cbAndOr.SelectedIndex = 0;
        }

        /// <summary>
        /// Runs even while _ListBoxSelecting is set, so the add-row button state is refreshed
        /// during programmatic updates; ExpressionWasModified then returns early on its own.
        /// </summary>
        void AndOrComboSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            CheckAddRowButtonState();
            ExpressionWasModified();
        }

        /// <summary>
        /// Add-row is enabled only when a source caption is showing; the AND/OR choice does not
        /// affect this test.
        /// </summary>
        void CheckAddRowButtonState()
        {
            if (!String.IsNullOrEmpty(SourceSplitCaption.Text))
            {
                EnableEditControl(btnAddRow);
            }
            else
            {
                DisableEditControl(btnAddRow);
            }
        }
        #endregion

        #region Initializing Show List and Edit controls

        /// <summary>
        /// Rebuilds the comparer list for a source type. Each item keeps the operator token in
        /// ContentStringFormat and the localized text in Content; ComboBox_SelectionChanged and
        /// ComparerButtonMenuItemClick store the token in the row's Evaluator. The first entry is
        /// selected and its text shown, but the row's Evaluator is not changed here.
        /// </summary>
        void InitializeEvaluatorCombo(ComparerTypeEnum compareType)
        {
            ComparerItems.Clear();
            switch (compareType)
            {
                case ComparerTypeEnum.Choice:
                    // The Choice set offers only the ".." and "!.." tokens, with ".." first.
                    ComparerItems.Add(new ComboBoxItem { Content = LogicExpressionHelper.ComparerString(".."), ContentStringFormat = ".." });
                    ComparerItems.Add(new ComboBoxItem { Content = LogicExpressionHelper.ComparerString("!.."), ContentStringFormat = "!.." });
                    ComparerBtn.SelectedIndex = 0;
                    ComparerBtn.Text = LogicExpressionHelper.ComparerString("..");
                    break;
                case ComparerTypeEnum.boolean:
                    ComparerItems.Add(new ComboBoxItem { Content = LogicExpressionHelper.ComparerString("="), ContentStringFormat = "=" });
                    ComparerItems.Add(new ComboBoxItem { Content = LogicExpressionHelper.ComparerString("!="), ContentStringFormat = "!=" });
                    ComparerBtn.SelectedIndex = 0;
                    ComparerBtn.Text = LogicExpressionHelper.ComparerString("=");
                    break;
                case ComparerTypeEnum.NonString:
                    ComparerItems.Add(new ComboBoxItem { Content = LogicExpressionHelper.ComparerString("="), ContentStringFormat = "=" });
                    ComparerItems.Add(new ComboBoxItem { Content = LogicExpressionHelper.ComparerString("!="), ContentStringFormat = "!=" });
                    ComparerItems.Add(new ComboBoxItem { Content = LogicExpressionHelper.ComparerString(">"), ContentStringFormat = ">" });
                    ComparerItems.Add(new ComboBoxItem { Content = LogicExpressionHelper.ComparerString(">="), ContentStringFormat = ">=" });
                    ComparerItems.Add(new ComboBoxItem { Content = LogicExpressionHelper.ComparerString("<"), ContentStringFormat = "<" });
                    ComparerItems.Add(new ComboBoxItem { Content = LogicExpressionHelper.ComparerString("<="), ContentStringFormat = "<=" });
                    ComparerBtn.SelectedIndex = 0;
                    ComparerBtn.Text = LogicExpressionHelper.ComparerString("=");
                    break;
                // DateDayChoice offers the same six comparers as NonString.
                case ComparerTypeEnum.DateDayChoice:
                    ComparerItems.Add(new ComboBoxItem { Content = LogicExpressionHelper.ComparerString("="), ContentStringFormat = "=" });
                    ComparerItems.Add(new ComboBoxItem { Content = LogicExpressionHelper.ComparerString("!="), ContentStringFormat = "!=" });
                    ComparerItems.Add(new ComboBoxItem { Content = LogicExpressionHelper.ComparerString(">"), ContentStringFormat = ">" });
                    ComparerItems.Add(new ComboBoxItem { Content = LogicExpressionHelper.ComparerString(">="), ContentStringFormat = ">=" });
                    ComparerItems.Add(new ComboBoxItem { Content = LogicExpressionHelper.ComparerString("<"), ContentStringFormat = "<" });
                    ComparerItems.Add(new ComboBoxItem { Content = LogicExpressionHelper.ComparerString("<="), ContentStringFormat = "<=" });

                    ComparerBtn.SelectedIndex = 0;
                    ComparerBtn.Text = LogicExpressionHelper.ComparerString("=");
                    break;
                // The default set is all eight tokens with "=" first; it is used for string and
                // data-server sources, SingleChoice, and types the switch does not list.
                default:
                    ComparerItems.Add(new ComboBoxItem { Content = LogicExpressionHelper.ComparerString("="), ContentStringFormat = "=" });
                    ComparerItems.Add(new ComboBoxItem { Content = LogicExpressionHelper.ComparerString("!="), ContentStringFormat = "!=" });
                    ComparerItems.Add(new ComboBoxItem { Content = LogicExpressionHelper.ComparerString(">"), ContentStringFormat = ">" });
                    ComparerItems.Add(new ComboBoxItem { Content = LogicExpressionHelper.ComparerString(">="), ContentStringFormat = ">=" });
                    ComparerItems.Add(new ComboBoxItem { Content = LogicExpressionHelper.ComparerString("<"), ContentStringFormat = "<" });
                    ComparerItems.Add(new ComboBoxItem { Content = LogicExpressionHelper.ComparerString("<="), ContentStringFormat = "<=" });
                    ComparerItems.Add(new ComboBoxItem { Content = LogicExpressionHelper.ComparerString(".."), ContentStringFormat = ".." });
                    ComparerItems.Add(new ComboBoxItem { Content = LogicExpressionHelper.ComparerString("!.."), ContentStringFormat = "!.." });
                    ComparerBtn.SelectedIndex = 0;
                    ComparerBtn.Text = LogicExpressionHelper.ComparerString("=");
                    break;
            }
            this.SetupContextMenuEvents(this.ComparerItems, new RoutedEventHandler(this.ComparerButtonMenuItemClick));
            // The comparer list writes its selected token into the current row through
            // ComboBox_SelectionChanged.
            this.ComparerBtn.SelectionChanged += new SelectionChangedEventHandler(ComboBox_SelectionChanged);
        }

        /// <summary>
        /// Adds a blank row after the current one and selects it. For example, with three rows and
        /// row 2 selected the index becomes 3 and the row is appended; with row 0 selected the
        /// index becomes 1 and the new row is inserted there, pushing the later rows down. On an
        /// empty list the index goes from -1 to 0 and the row is appended.
        /// </summary>
        void InitializeNewLine()
        {
            // The new row goes directly after the current one. When the current row is last (index
            // == Count after the increment), it is appended instead of inserted.
            _SelectedIndex++;
            // Suppresses modification and value write-back while the new blank row is selected and
            // its editors are reset.
            _ListBoxSelecting = true;
            try
            {
                if (_SelectedIndex == _Expressions.Count)
                {                    
                    _Expressions.Add(new LogicExpression());
                }
                else
                {                   
                    _Expressions.Insert(_SelectedIndex, new LogicExpression());
                }

                // Selecting the new row raises ExpressionList_SelectionChanged, which rebuilds the
                // editors from the blank row; with no source set, only InitializeEditors runs.
                ExpressionList.SelectedIndex = _SelectedIndex;
                ExpressionList.Focus();
            }
            finally
            {
                _ListBoxSelecting = false;
            }
        }

        /// <summary>
        /// Removes the selected row, trims trailing source-less rows and the dangling continuation,
        /// keeps at least one row, and reselects. For example, rows [A and, B and, C] with row 2
        /// deleted become [A and, B]: B loses its "and", and SelectNextItem(2) steps the selection
        /// back to row 1.
        /// </summary>
        void DeleteCurrentLine()
        {
            try
            {
                _ListBoxSelecting = true;
                // Modified is set directly because ExpressionWasModified is blocked by
                // _ListBoxSelecting until the finally block.
                this.Modified = true;
                InitializeEditors();
                // InitializeEditors runs before the removal while _ListBoxSelecting is set, so
                // resetting the controls cannot write back into the row being deleted.
                _Expressions.RemoveAt(_SelectedIndex);
                this.RemoveLastLineContinuation();
            }
            finally
            {
                // The ordering in finally keeps at least one row, then moves the selection to a
                // valid index, and only after that lets ExpressionWasModified run with the flag
                // cleared.
                CheckExpressionCount();
                SelectNextItem(_SelectedIndex);
                _ListBoxSelecting = false;
                ExpressionWasModified();
            }
        }

        /// <summary>
        /// When the deletion left no rows, a blank row is added and the index reset to 0, so the
        /// SelectNextItem call that follows indexes a real row.
        /// </summary>
        void CheckExpressionCount()
        {
            if (_Expressions.Count == 0)
            {
                _Expressions.Add(new LogicExpression());
                _SelectedIndex = 0;
            }
        }

        /// <summary>
        /// Example: rows [A or, B and, (no source)] become [A or, B] with B's "and" cleared and
        /// Modified set. If every row lacks a source, all are removed; from DeleteCurrentLine
        /// CheckExpressionCount then restores one blank row, but from btnOk_Click the list is left
        /// empty.
        /// </summary>
        void RemoveLastLineContinuation()
        {
            // Trailing rows with no source are dropped, and the new last row loses its AND/OR, so
            // the filter never ends in a dangling operator.
            while (_Expressions.Count > 0 && String.IsNullOrEmpty(_Expressions[_Expressions.Count - 1].VariableA))
            {                
                _Expressions.RemoveAt(_Expressions.Count - 1);
            }

            if (_Expressions.Count > 0 && !String.IsNullOrEmpty(_Expressions[_Expressions.Count - 1].ContinuationANDOR))
            {
                _Expressions[_Expressions.Count - 1].ContinuationANDOR = String.Empty;
                Modified = true;
            }
        }

        /// <summary>
        /// Chooses the row to show after a delete and rebuilds the editors. If ExpressionList
        /// already has that index selected, setting it again would raise no SelectionChanged, so
        /// the editors are rebuilt directly; from DeleteCurrentLine this still runs with
        /// _ListBoxSelecting set.
        /// </summary>
        void SelectNextItem(int index)
        {
            // When the deleted row was last, the index now points past the end, so selection steps
            // back one row.
            if (index >= _Expressions.Count)
            {
                _SelectedIndex--;
            }

            if (_SelectedIndex >= 0)
            {
                if (ExpressionList.SelectedIndex != _SelectedIndex)
                {
                    ExpressionList.SelectedIndex = _SelectedIndex;
                }
                else
                {
                    BuildEditorsFromExpression(_Expressions[_SelectedIndex]);
                }
                ExpressionList.Focus();
            }
        }

        /// <summary>
        /// Resets the editors to the state of a row with no source: counters zero, AND/OR blank,
        /// comparer showing "=", captions and images cleared, and only the source button,
        /// left-bracket add and delete-row left usable. Delete-row is enabled whenever at least one
        /// row exists.
        /// </summary>
        void InitializeEditors()
        {
            _LeftBrackets = 0;
            _RightBrackets = 0;
            this.DisableEditControl(this.btnDelLeftBracket);
            this.EnableEditControl(this.btnAddLeftBracket);
            this.DisableEditControl(this.btnDelRightBracket);
            // Setting the index raises the AND/OR handlers; cbAndOr_SelectionChanged skips the row
            // only while _ListBoxSelecting is set. btnClear_Click sets _SelectedIndex to 0 first,
            // so any write from it lands on the fresh row.
            this.cbAndOr.SelectedIndex = 0;
            // Only the shown text changes; the row's Evaluator is left as it is.
            this.ComparerBtn.Text = LogicExpressionHelper.ComparerString("=");
            this.DisableEditControl(this.ComparerBtn);

            // Resetting the target goes through SetNewTargetSplitButtonState(Default), which also
            // removes any inline editor from the panel.
            this.ResetTargetSplitButton();
            this.ResetSourceSplitButton();

            this.DisableEditControl(this.TargetSplitButton);
            this.DisableEditControl(this.cbAndOr);
            this.DisableEditControl(this.btnDelRightBracket);
            this.DisableEditControl(this.btnAddRightBracket);
            this.DisableEditControl(this.btnAddRow);

            if (_Expressions.Count >= 1)
            {
                this.EnableEditControl(this.btnDelRow);
            }
            else
            {
                this.DisableEditControl(this.btnDelRow);
            }

            CheckAddRowButtonState();
            ExpressionWasModified();
        }

        void ResetTargetSplitButton()
        {
            TargetSplitCaption.Text = String.Empty;
            TargetSplitImage.Source = null;
            SetNewTargetSplitButtonState(TargetSplitButtonState.Default);
        }

        /// <summary>
        /// Only the caption and image are cleared. The source menu is built once in Window_Loaded
        /// and kept, and _SourceItemSelection is not cleared here.
        /// </summary>
        void ResetSourceSplitButton()
        {
            SourceSplitCaption.Text = String.Empty;
            SourceSplitImage.Source = null;
        }

        /// <summary>
        /// Builds the source menu once. Its top entries are ThisItem and PreviousItem (skipped for
        /// playlists), Player, the date and time submenu, and DataServer.Value; LoadMenuItems fills
        /// the submenus from the metadata storage before click handlers are attached.
        /// </summary>
        void InitializeSourceSplitButton()
        {
            if (!_IsPlaylist)
            {
                LogicMenuItem item = new LogicMenuItem("ThisItem", "ThisItem", "Modules/SystemManager/PlayerId/AssignMedia_Small", LogicMenuItem.ExpressionType.Default);
                SourceItems.Add(item);
                PlaylistUtil.LoadMenuItems(item, LogicMenuItem.ExpressionType.Default,LocalServer.MetaDataStorage);

                // PreviousItem is created with the String type but its submenu is loaded with the
                // Default filter, like ThisItem.
                LogicMenuItem prevItemMenu = new LogicMenuItem("PreviousItem", "PreviousItem", "Modules/SystemManager/PlayerId/AssignMedia_Small", LogicMenuItem.ExpressionType.String);
                PlaylistUtil.LoadMenuItems(prevItemMenu, LogicMenuItem.ExpressionType.Default, LocalServer.MetaDataStorage);

                SourceItems.Add(prevItemMenu);
            }

            AppendPlayerMetaDataMenu(SourceItems);

            AppendDateTimeMenus(SourceItems, LogicMenuItem.ExpressionType.Default);

            // This entry has the DataServerValue type, which SourceButtonMenuItemClick routes to
            // the data-source dialog instead of using the entry's path.
            SourceItems.Add(new LogicMenuItem(Properties.Resources.DataServerValue, "DataServer.Value", "", Properties.Resources.DataServerValue, "Common/ModuleImages/DataManager_small", LogicMenuItem.ExpressionType.DataServerValue, ""));

            // Handlers are attached only after all submenus are filled, because
            // SetupContextMenuEvents gives Click handlers to leaf entries only and recurses into
            // entries that have children.
            SetupContextMenuEvents(SourceItems, new RoutedEventHandler(SourceButtonMenuItemClick));
        }

        /// <summary>
        /// Builds the "Date and time" submenu for a value type. Date gives CurrentDate, Time gives
        /// CurrentTime, and Integer gives day of month and day of week. The listed string, number,
        /// choice and editor types give nothing. Default and unlisted types such as Timespan,
        /// DataServerValue and DateTimeChoice fall to the default case and get all four entries.
        /// </summary>
        void AppendDateTimeMenus(ItemCollection items, LogicMenuItem.ExpressionType itemType)
        {
            var menu = new LogicMenuItem(Properties.Resources.DateAndTime, "", "Common/ModuleImages/ScheduleBuilder_Small", LogicMenuItem.ExpressionType.Date);
            switch (itemType)
            {
                case LogicMenuItem.ExpressionType.Date:
                    menu.Items.Add(new LogicMenuItem(Properties.Resources.CurrentDate, "CurrentDate", "", Properties.Resources.CurrentDate, "Common/ModuleImages/ScheduleBuilder_Small", LogicMenuItem.ExpressionType.Date, ""));
                    break;
                case LogicMenuItem.ExpressionType.Time:
                    menu.Items.Add(new LogicMenuItem(Properties.Resources.CurrentTime, "CurrentTime", "", Properties.Resources.CurrentTime, "Common/Zones/ClockZone_Small", LogicMenuItem.ExpressionType.Time, ""));
                    break;
                case LogicMenuItem.ExpressionType.Integer:
                    menu.Items.Add(DayOfTheMonthControl());
                    menu.Items.Add(DayOfWeekControl());
                    break;
                case LogicMenuItem.ExpressionType.String:
                case LogicMenuItem.ExpressionType.Decimal:
                case LogicMenuItem.ExpressionType.Double:
                case LogicMenuItem.ExpressionType.Boolean:
                case LogicMenuItem.ExpressionType.StringChoice:
                case LogicMenuItem.ExpressionType.SingleStringChoice:
                case LogicMenuItem.ExpressionType.NumericChoice:
                case LogicMenuItem.ExpressionType.DataServerEditor:
                case LogicMenuItem.ExpressionType.UseEditor:
                    break;
                default:
                    menu.Items.Add(new LogicMenuItem(Properties.Resources.CurrentDate, "CurrentDate", "", Properties.Resources.CurrentDate, "Common/ModuleImages/ScheduleBuilder_Small", LogicMenuItem.ExpressionType.Date, ""));
                    menu.Items.Add(new LogicMenuItem(Properties.Resources.CurrentTime, "CurrentTime", "", Properties.Resources.CurrentTime, "Common/Zones/ClockZone_Small", LogicMenuItem.ExpressionType.Time, ""));
                    menu.Items.Add(DayOfTheMonthControl());
                    menu.Items.Add(DayOfWeekControl());
                    break;
            }
            // A value type that gets no date or time entries leaves the submenu empty, so it is
            // not added.
            if (items != null && menu.Items.Count > 0)
                items.Add(menu);
        }

        /// <summary>
        /// Returns a DateTimeChoice leaf whose last argument is the comma-separated day list;
        /// TargetChoiceEdit later splits that list into the combo entries.
        /// </summary>
        LogicMenuItem DayOfWeekControl()
        {
            StringBuilder days = new StringBuilder();
            // Appends the enum's days 0..5 and then Saturday, giving a seven-name, comma-separated
            // choice list with no trailing comma.
            for (int day = 0; day < 6; day++)
            {
                // The inner call's result, looked up for the same enum value with an empty
                // fallback, is passed as the fallback of the outer call.
                days.Append(Localized.GetStringFromEnum((Localized.DaysEnum)day, Localized.GetStringFromEnum((Localized.DaysEnum)day, "")));
                days.Append(",");
            }
            days.Append(Localized.GetStringFromEnum(Localized.DaysEnum.Saturday, "Saturday"));

            return new LogicMenuItem(Properties.Resources.DayOfTheWeek, "DayOfTheWeek", "", Properties.Resources.DayOfTheWeek, "Common/ModuleImages/ScheduleBuilder_Small", LogicMenuItem.ExpressionType.DateTimeChoice, days.ToString());
        }

        /// <summary>
        /// Returns a DateTimeChoice leaf whose choice list becomes 31 combo entries in
        /// TargetChoiceEdit, stored bare, for example 15, by ComboSelectionChanged.
        /// </summary>
        LogicMenuItem DayOfTheMonthControl()
        {
            StringBuilder days = new StringBuilder();
            // Builds "1,2,...,30" and then "31", the comma-separated day-of-month choices.
            for (int day = 1; day < 31; day++)
            {
                days.Append(day.ToString());
                days.Append(",");
            }
            days.Append("31");

            return new LogicMenuItem(Properties.Resources.DayOfTheMonth, "DayOfTheMonth", "", Properties.Resources.DayOfTheMonth, "Common/ModuleImages/ScheduleBuilder_Small", LogicMenuItem.ExpressionType.DateTimeChoice, days.ToString());
        }

        /// <summary>
        /// Adds the Player submenu. For the source menu the Default type is passed to the loader;
        /// for the target menu the source's type is passed, and the reference test on menu tells
        /// the two apart because SourceItems and TargetItems return different Items collections.
        /// </summary>
        void AppendPlayerMetaDataMenu(ItemCollection menu)
        {
            LogicMenuItem.ExpressionType valueType = LogicMenuItem.ExpressionType.Default;
            // Target player entries are filtered by the chosen source's type; this needs
            // _SourceItemSelection to be set before the target menu is built.
            if (menu == this.TargetItems)
            {
                valueType = _SourceItemSelection.ValueType;
            }

            LogicMenuItem item = new LogicMenuItem(Properties.Resources.Player, "Player", "", "", "Common/ModuleImages/Player_Small", valueType, "");
            PlaylistUtil.LoadMenuItems(item, valueType,LocalServer.MetaDataStorage);
            menu.Add(item);
        }

        /// <summary>
        /// Rebuilds the target side for a chosen source: enables the target, comparer, AND/OR and
        /// right-bracket controls, clears the target menu, and adds ThisItem, PreviousItem, Player
        /// and type-specific entries. For example, an Integer source gets the six NonString
        /// comparers, a date and time submenu with day of month and day of week, an integer value
        /// editor entry and a DataServer.Value entry.
        /// </summary>
        void SetupTargetSplitButton(LogicMenuItem item)
        {
            this.EnableEditControl(this.TargetSplitButton);
            this.EnableEditControl(this.ComparerBtn);
            this.EnableEditControl(this.cbAndOr);
            this.EnableEditControl(this.btnAddRightBracket);

            CheckAddRowButtonState();

            if (_Expressions.Count < 1)
            {
                DisableEditControl(btnDelRow);
            }
            else
            {
                EnableEditControl(btnDelRow);
            }

            // Old entries and their handlers go with Clear; ProcessSourceMenuSelection attaches
            // TargetMenuItemClick to the new leaves afterwards.
            this.TargetItems.Clear();

            if (!_IsPlaylist)
            {
                LogicMenuItem thisItemMenu = new LogicMenuItem("ThisItem", "ThisItem", "", "ThisItem", "Common/Zones/MediaZone_Small", item.ValueType, "");
                PlaylistUtil.LoadMenuItems(thisItemMenu, item.ValueType, LocalServer.MetaDataStorage);

                this.TargetItems.Add(thisItemMenu);


                // PreviousItem here is typed String, but its submenu is filtered by the source's
                // type, the same as ThisItem.
                LogicMenuItem prevItemMenu = new LogicMenuItem("PreviousItem", "PreviousItem", "", "PreviousItem", "Common/Zones/MediaZone_Small", LogicMenuItem.ExpressionType.String, "");
                PlaylistUtil.LoadMenuItems(prevItemMenu, item.ValueType, LocalServer.MetaDataStorage);

                this.TargetItems.Add(prevItemMenu);
            }

            AppendPlayerMetaDataMenu(TargetItems);

            // Each case picks the comparer set and appends the value entries for the source type.
            // "Default.Editor" entries open an inline editor and "DataServer.Value" entries open
            // the data-source dialog.
            switch (item.ValueType)
            {
                case LogicMenuItem.ExpressionType.String:
                    InitializeEvaluatorCombo(ComparerTypeEnum.Default);
                    AppendDateTimeMenus(this.TargetItems, LogicMenuItem.ExpressionType.String);
                    this.TargetItems.Add(new LogicMenuItem(Properties.Resources.StringValue, "Default.Editor", "Common/Zones/TextZone_small", LogicMenuItem.ExpressionType.UseEditor));
                    this.TargetItems.Add(new LogicMenuItem(Properties.Resources.DataServerValue, "DataServer.Value", "Common/ModuleImages/DataManager_Small", LogicMenuItem.ExpressionType.DataServerEditor));
                    break;
                case LogicMenuItem.ExpressionType.Date:
                    InitializeEvaluatorCombo(ComparerTypeEnum.NonString);
                    AppendDateTimeMenus(this.TargetItems, LogicMenuItem.ExpressionType.Date);
                    this.TargetItems.Add(new LogicMenuItem(Properties.Resources.DateValue, "Default.Editor", "Common/ModuleImages/ScheduleBuilder_Small", LogicMenuItem.ExpressionType.UseEditor));
                    this.TargetItems.Add(new LogicMenuItem(Properties.Resources.DataServerValue, "DataServer.Value", "Common/ModuleImages/DataManager_Small", LogicMenuItem.ExpressionType.DataServerEditor));
                    break;
                case LogicMenuItem.ExpressionType.Time:
                    InitializeEvaluatorCombo(ComparerTypeEnum.NonString);
                    AppendDateTimeMenus(this.TargetItems, LogicMenuItem.ExpressionType.Time);
                    this.TargetItems.Add(new LogicMenuItem(Properties.Resources.TimeValue, "Default.Editor", "Common/Zones/ClockZone_Small", LogicMenuItem.ExpressionType.UseEditor));
                    this.TargetItems.Add(new LogicMenuItem(Properties.Resources.DataServerValue, "DataServer.Value", "Common/ModuleImages/DataManager_Small", LogicMenuItem.ExpressionType.DataServerEditor));
                    break;
                case LogicMenuItem.ExpressionType.Timespan:
                    InitializeEvaluatorCombo(ComparerTypeEnum.NonString);
                    AppendDateTimeMenus(this.TargetItems, LogicMenuItem.ExpressionType.Timespan);
                    this.TargetItems.Add(new LogicMenuItem(Properties.Resources.TimeValue, "Default.Editor", "Common/Zones/ClockZone_Small", LogicMenuItem.ExpressionType.UseEditor));
                    this.TargetItems.Add(new LogicMenuItem(Properties.Resources.DataServerValue, "DataServer.Value", "Common/ModuleImages/DataManager_Small", LogicMenuItem.ExpressionType.DataServerEditor));
                    break;
                case LogicMenuItem.ExpressionType.Integer:
                    InitializeEvaluatorCombo(ComparerTypeEnum.NonString);
                    AppendDateTimeMenus(this.TargetItems, LogicMenuItem.ExpressionType.Integer);
                    this.TargetItems.Add(new LogicMenuItem(Properties.Resources.IntegerValue, "Default.Editor", "Common/Zones/TextZone_small", LogicMenuItem.ExpressionType.UseEditor));
                    this.TargetItems.Add(new LogicMenuItem(Properties.Resources.DataServerValue, "DataServer.Value", "Common/ModuleImages/DataManager_Small", LogicMenuItem.ExpressionType.DataServerEditor));
                    break;
                // Decimal and Double get no date and time submenu; their DataServer.Value entry is
                // built with the longer constructor that also takes a format argument.
                case LogicMenuItem.ExpressionType.Decimal:
                    InitializeEvaluatorCombo(ComparerTypeEnum.NonString);
                    this.TargetItems.Add(new LogicMenuItem(Properties.Resources.StringValue, "Default.Editor", "Common/Zones/TextZone_small", LogicMenuItem.ExpressionType.UseEditor));
                    this.TargetItems.Add(new LogicMenuItem(Properties.Resources.DataServerValue, "DataServer.Value", "", Properties.Resources.DataServerValue, "Common/ModuleImages/DataManager_Small", LogicMenuItem.ExpressionType.DataServerEditor, "999.99"));
                    break;
                case LogicMenuItem.ExpressionType.Double:
                    InitializeEvaluatorCombo(ComparerTypeEnum.NonString);
                    this.TargetItems.Add(new LogicMenuItem(Properties.Resources.StringValue, "Default.Editor", "Common/Zones/TextZone_small", LogicMenuItem.ExpressionType.UseEditor));
                    this.TargetItems.Add(new LogicMenuItem(Properties.Resources.DataServerValue, "DataServer.Value", "", Properties.Resources.DataServerValue, "Common/ModuleImages/DataManager_Small", LogicMenuItem.ExpressionType.DataServerEditor, "999.99"));
                    break;
                case LogicMenuItem.ExpressionType.DataServerValue:
                    InitializeEvaluatorCombo(ComparerTypeEnum.Default);
                    AppendDateTimeMenus(this.TargetItems, LogicMenuItem.ExpressionType.DataServerValue);
                    this.TargetItems.Add(new LogicMenuItem(Properties.Resources.StringValue, "Default.Editor", "Common/Zones/TextZone_small", LogicMenuItem.ExpressionType.UseEditor));
                    this.TargetItems.Add(new LogicMenuItem(Properties.Resources.DataServerValue, "DataServer.Value", "Common/ModuleImages/DataManager_Small", LogicMenuItem.ExpressionType.DataServerEditor));
                    break;
                // The editor entry is labelled from the row's source, using the text after the
                // first '.', plus the localized word for value. For example "Player.Rating"
                // becomes "Rating" followed by that word; a source with no '.' gives IndexOf -1,
                // so the whole source is used.
                case LogicMenuItem.ExpressionType.StringChoice:
                case LogicMenuItem.ExpressionType.NumericChoice:
                    InitializeEvaluatorCombo(ComparerTypeEnum.Choice);
                    LogicExpression strStrChoiceExpression = _Expressions[_SelectedIndex];
                    string strStrChoiceVarName = Properties.Resources.Value;
                    if (strStrChoiceExpression != null)
                        strStrChoiceVarName = string.Format("{0} {1}", strStrChoiceExpression.VariableA.Substring(strStrChoiceExpression.VariableA.IndexOf('.') + 1), strStrChoiceVarName);
                    this.TargetItems.Add(new LogicMenuItem(strStrChoiceVarName, "Default.Editor", "Common/Zones/TextZone_small", LogicMenuItem.ExpressionType.UseEditor));
                    this.TargetItems.Add(new LogicMenuItem(Properties.Resources.DataServerValue, "DataServer.Value", "Common/ModuleImages/DataManager_Small", LogicMenuItem.ExpressionType.DataServerEditor));
                    break;
                // SingleStringChoice adds a third entry, a free string editor with an empty path,
                // so a value outside the choice list can be typed.
                case LogicMenuItem.ExpressionType.SingleStringChoice:
                    InitializeEvaluatorCombo(ComparerTypeEnum.SingleChoice);
                    LogicExpression strSingleStrChoiceExpression = _Expressions[_SelectedIndex];
                    string strSingleStrChoiceVarName = Properties.Resources.Value;
                    if (strSingleStrChoiceExpression != null)
                        strSingleStrChoiceVarName = string.Format("{0} {1}", strSingleStrChoiceExpression.VariableA.Substring(strSingleStrChoiceExpression.VariableA.IndexOf('.') + 1), strSingleStrChoiceVarName);
                    this.TargetItems.Add(new LogicMenuItem(strSingleStrChoiceVarName, "Default.Editor", "Common/Zones/TextZone_small", LogicMenuItem.ExpressionType.UseEditor));
                    this.TargetItems.Add(new LogicMenuItem(Properties.Resources.StringValue, "", "Common/Zones/TextZone_small", LogicMenuItem.ExpressionType.UseStringEditor));
                    this.TargetItems.Add(new LogicMenuItem(Properties.Resources.DataServerValue, "DataServer.Value", "Common/ModuleImages/DataManager_Small", LogicMenuItem.ExpressionType.DataServerEditor));
                    break;
                case LogicMenuItem.ExpressionType.DateTimeChoice:
                    InitializeEvaluatorCombo(ComparerTypeEnum.DateDayChoice);
                    LogicExpression dateDayChoiceExpression = _Expressions[_SelectedIndex];
                    string dateDayVarName = Properties.Resources.Value;
                    if (dateDayChoiceExpression != null)
                        dateDayVarName = string.Format("{0} {1}", dateDayChoiceExpression.VariableA.Substring(dateDayChoiceExpression.VariableA.IndexOf('.') + 1), dateDayVarName);
                    this.TargetItems.Add(new LogicMenuItem(dateDayVarName, "Default.Editor", "Common/Zones/TextZone_small", LogicMenuItem.ExpressionType.UseEditor));
                    this.TargetItems.Add(new LogicMenuItem(Properties.Resources.DataServerValue, "DataServer.Value", "Common/ModuleImages/DataManager_Small", LogicMenuItem.ExpressionType.DataServerEditor));
                    break;
                // Boolean uses the = and != set; its choice editor later receives localized Yes
                // and No entries in TargetChoiceEdit.
                case LogicMenuItem.ExpressionType.Boolean:
                    InitializeEvaluatorCombo(ComparerTypeEnum.boolean);
                    LogicExpression numericChoiceExpression = _Expressions[_SelectedIndex];
                    string varName = Properties.Resources.Value;
                    if (numericChoiceExpression != null)
                        varName = string.Format("{0} {1}", numericChoiceExpression.VariableA.Substring(numericChoiceExpression.VariableA.IndexOf('.') + 1), varName);
                    this.TargetItems.Add(new LogicMenuItem(varName, "Default.Editor", "Common/Zones/TextZone_small", LogicMenuItem.ExpressionType.UseEditor));
                    this.TargetItems.Add(new LogicMenuItem(Properties.Resources.DataServerValue, "DataServer.Value", "Common/ModuleImages/DataManager_Small", LogicMenuItem.ExpressionType.DataServerEditor));
                    break;
                // Unlisted types get the default comparers and no value entries, so only ThisItem,
                // PreviousItem and Player appear.
                default:
                    InitializeEvaluatorCombo(ComparerTypeEnum.Default);
                    break;
            }
        }

        /// <summary>
        /// Picks the image for a split button. An item with a path and an icon image uses that
        /// image; otherwise the parent menu's icon is used when there is one; else none. The image
        /// is collapsed when it ends up without a source.
        /// </summary>
        void GetSplitButtonImage(Image image, LogicMenuItem item)
        {
            if (!String.IsNullOrEmpty(item.ExpressionPath) && item.Icon != null && (((Image)item.Icon).Source != null))
            {
                image.Source = new BitmapImage(new Uri(((Image)item.Icon).Source.ToString(), UriKind.RelativeOrAbsolute));
            }
            else
            {
                MenuItem parent = item.Parent as MenuItem;
                if (parent != null)
                {
                    if (parent.Icon != null)
                    {
                        image.Source = new BitmapImage(new Uri(((Image)parent.Icon).Source.ToString(), UriKind.RelativeOrAbsolute));
                    }
                    else
                    {
                        image.Source = null;
                    }
                }
                else
                {
                    image.Source = null;
                }
            }
            // In ProcessTargetMenuSelection the editor state is applied after this call, so
            // SetNewTargetSplitButtonState can override this visibility.
            image.Visibility = (image.Source != null ? Visibility.Visible : Visibility.Collapsed);
        }

        /// <summary>
        /// Derives the editor kind from the stored target value through GetProperEditorType, then
        /// applies it.
        /// </summary>
        void SetTargetSplitEditorType(LogicExpression expression)
        {
            SetTargetSplitEditorType(GetProperEditorType(expression), expression);
        }

        /// <summary>
        /// The outer switch is on the kind of target chosen. For UseEditor the source type picks
        /// the inline editor and seeds empty targets: string-like sources get '' and Integer gets 0
        /// through SetVariableBValues, which also clears the data-server fields, while Decimal and
        /// Double set 0 directly on the passed row. Seeding happens only for an empty VariableB, so
        /// rebuilding a stored row keeps its value.
        /// </summary>
        void SetTargetSplitEditorType(LogicMenuItem.ExpressionType itemType, LogicExpression expression)
        {
            switch (itemType)
            {                
                case LogicMenuItem.ExpressionType.UseEditor:
                    switch (_SourceItemSelection.ValueType)
                    {
                        case LogicMenuItem.ExpressionType.String:
                            SetNewTargetSplitButtonState(TargetSplitButtonState.StringEdit);
                            if (String.IsNullOrEmpty(expression.VariableB))
                            {
                                SetVariableBValues("''", string.Empty, Guid.Empty);
                            }
                            break;
                        case LogicMenuItem.ExpressionType.Date:
                            SetNewTargetSplitButtonState(TargetSplitButtonState.DateEdit);
                            break;
                        case LogicMenuItem.ExpressionType.Integer:
                            SetNewTargetSplitButtonState(TargetSplitButtonState.IntegerEditor);
                            if (String.IsNullOrEmpty(expression.VariableB))
                            {
                                SetVariableBValues("0", string.Empty, Guid.Empty);
                            }
                            break;
                        case LogicMenuItem.ExpressionType.Decimal:
                            SetNewTargetSplitButtonState(TargetSplitButtonState.DoubleEditor);
                            if (String.IsNullOrEmpty(expression.VariableB))
                            {
                                expression.VariableB = "0";
                            }
                            break;
                        case LogicMenuItem.ExpressionType.Double:
                            SetNewTargetSplitButtonState(TargetSplitButtonState.DoubleEditor);
                            if (String.IsNullOrEmpty(expression.VariableB))
                            {
                                expression.VariableB = "0";
                            }
                            break;
                        case LogicMenuItem.ExpressionType.Boolean:
                            SetNewTargetSplitButtonState(TargetSplitButtonState.ChoiceEditor);
                            break;
                        case LogicMenuItem.ExpressionType.NumericChoice:
                            SetNewTargetSplitButtonState(TargetSplitButtonState.ChoiceEditor);
                            break;
                        case LogicMenuItem.ExpressionType.StringChoice:
                            SetNewTargetSplitButtonState(TargetSplitButtonState.StringChoiceEditor);
                            break;
                        case LogicMenuItem.ExpressionType.SingleStringChoice:
                            SetNewTargetSplitButtonState(TargetSplitButtonState.StringChoiceEditor);
                            break;
                        case LogicMenuItem.ExpressionType.DateTimeChoice:
                            SetNewTargetSplitButtonState(TargetSplitButtonState.StringChoiceEditor);
                            break;
                        case LogicMenuItem.ExpressionType.Time:
                            SetNewTargetSplitButtonState(TargetSplitButtonState.TimeEdit);
                            break;
                        case LogicMenuItem.ExpressionType.Timespan:
                            SetNewTargetSplitButtonState(TargetSplitButtonState.TimespanEdit);
                            break;
                        case LogicMenuItem.ExpressionType.DataServerEditor:
                            SetNewTargetSplitButtonState(TargetSplitButtonState.Default);
                            if (String.IsNullOrEmpty(expression.VariableB))
                            {
                                SetVariableBValues("''", string.Empty, Guid.Empty);
                            }
                            break;
                        case LogicMenuItem.ExpressionType.DataServerValue:
                            SetNewTargetSplitButtonState(TargetSplitButtonState.StringEdit);
                            if (String.IsNullOrEmpty(expression.VariableB))
                            {
                                SetVariableBValues("''", string.Empty, Guid.Empty);
                            }
                            break;
                        default:
                            SetNewTargetSplitButtonState(TargetSplitButtonState.Default);
                            break;
                    }
                    break;
                // A free string target keeps its stored value in the caption before the state
                // change, so the text editor opens with that value.
                case LogicMenuItem.ExpressionType.UseStringEditor:
                    if (String.IsNullOrEmpty(expression.VariableB))
                    {
                        SetVariableBValues("''", string.Empty, Guid.Empty);
                    }
                    else
                    {
                        TargetSplitCaption.Text = expression.VariableB;
                    }
                    SetNewTargetSplitButtonState(TargetSplitButtonState.StringEdit);
                    break;
                // The data-server editor state hosts no inline control; the caption and image stay
                // visible.
                case LogicMenuItem.ExpressionType.DataServerEditor:
                    SetNewTargetSplitButtonState(TargetSplitButtonState.DataServerEditor);
                    break;
                default:
                    SetNewTargetSplitButtonState(TargetSplitButtonState.Default);
                    break;
            }
        }

        /// <summary>
        /// Attaches the handler to leaf MenuItems and recurses into entries with children. Entries
        /// that are not MenuItems are skipped. Calling it twice on the same items attaches the
        /// handler twice.
        /// </summary>
        void SetupContextMenuEvents(ItemCollection itemCollection, RoutedEventHandler clickEvent)
        {
            foreach (Object obj in itemCollection)
            {
                MenuItem menu = obj as MenuItem;
                if (menu != null)
                {
                    if (!menu.HasItems)
                    {
                        menu.Click += new RoutedEventHandler(clickEvent);
                    }
                    else
                    {
                        this.SetupContextMenuEvents(menu.Items, clickEvent);
                    }
                }
            }
        }

        /// <summary>
        /// A row already bound to a data-server source reopens the data-source dialog at its
        /// current path, and Modified is raised only if a pointer is still set afterwards. Other
        /// rows open the source menu.
        /// </summary>
        void SourceButtonClick(object sender, RoutedEventArgs e)
        {
            LogicExpression expression = _Expressions[_SelectedIndex];
            if (expression != null && !String.IsNullOrEmpty(expression.VariableADataServerPath))
            {
                if (GetVariableADataPointer(_Expressions[_SelectedIndex]))
                {
                    ExpressionWasModified();
                }
            }
            else
            {
                PopUpSourceMenu();
            }		
        }

        /// <summary>
        /// Opens the data-source dialog at the row's current source path. An accepted pointer
        /// stores its text as both VariableA and the path, plus its Guid. A cancel on a row with no
        /// source stores empty text and a new Guid.
        /// </summary>
        bool GetVariableADataPointer(LogicExpression exp)
        {
            if (exp != null)
            {
                BackboneDataPointer ptr = GetDataServerPathDialog(exp.VariableADataServerPath);
                if(ptr != null)
                {
                    SetVariableAValues(ptr.ToString(), ptr.ToString(), ptr.Guid);
                }
                else
                {
                    if(String.IsNullOrEmpty(exp.VariableA))
                    {
                        SetVariableAValues(string.Empty, string.Empty, Guid.NewGuid());
                    }
                }
                // The result reports whether a pointer is now set. A cancelled dialog on a row
                // with no path returns false, and callers then abandon the selection.
                return !String.IsNullOrEmpty(exp.VariableADataServerPath);
            }
            return false;
        }

        /// <summary>
        /// Like GetVariableADataPointer for the target, but a cancel leaves VariableB as it was.
        /// </summary>
        bool GetVariableBDataPointer(LogicExpression exp)
        {
            if (exp != null)
            {
                BackboneDataPointer ptr = GetDataServerPathDialog(exp.VariableBDataServerPath);
                if (ptr != null)
                {
                    SetVariableBValues(ptr.ToString(), ptr.ToString(), ptr.Guid);
                }
                return !String.IsNullOrEmpty(exp.VariableBDataServerPath);
            }
            return false;
        }

        /// <summary>
        /// Opens the comparer's context menu under the button on a normal click; nothing happens if
        /// the button has no context menu.
        /// </summary>
        void PopUpComparerMenu()
        {
            if (this.ComparerBtn.ContextMenu != null)
            {
                this.ComparerBtn.ContextMenu.MinWidth = this.SourceSplitButton.ActualWidth + 4;
                this.ComparerBtn.ContextMenu.PlacementTarget = this.ComparerBtn;
                this.ComparerBtn.ContextMenu.IsOpen = true;
            }
        }

        /// <summary>
        /// The minimum width keeps the menu at least as wide as the button plus 4 pixels.
        /// </summary>
        void PopUpSourceMenu()
        {
            if (this.SourceSplitButton.ContextMenu != null)
            {
                this.SourceSplitButton.ContextMenu.MinWidth = this.SourceSplitButton.ActualWidth + 4;
                this.SourceSplitButton.ContextMenu.PlacementTarget = this.SourceSplitButton;
                this.SourceSplitButton.ContextMenu.IsOpen = true;
            }
        }

        /// <summary>
        /// Handles a leaf chosen in the source menu. A DataServerValue entry opens the data-source
        /// dialog; without a pointer afterwards, the caption is cleared and the editors are left as
        /// they were, though _SourceItemSelection already holds the entry. Other entries store
        /// their path as VariableA, clear any pointer, and drop a target that no longer fits the
        /// type before the editors are rebuilt.
        /// </summary>
        void SourceButtonMenuItemClick(object sender, RoutedEventArgs e)
        {
            LogicExpression expression = _Expressions[_SelectedIndex];
            if (expression != null)
            {
                LogicMenuItem item = sender as LogicMenuItem;
                _SourceItemSelection = item;
                if (item.ValueType == LogicMenuItem.ExpressionType.DataServerValue)
                {
                    if (!GetVariableADataPointer(_Expressions[_SelectedIndex]))
                    {
                        SourceSplitCaption.Text = string.Empty;
                        return;
                    }
                }
                else
                {
                    this.SetVariableAValues(item.ExpressionPath, string.Empty, Guid.Empty);
                    // A string-choice source cannot use "=", so the evaluator switches to "..",
                    // which is the first comparer of the Choice set.
                    if (item.ValueType == LogicMenuItem.ExpressionType.StringChoice && String.Compare(expression.Evaluator, "=", StringComparison.OrdinalIgnoreCase) == 0)
                    {
                        expression.Evaluator = "..";
                    }

                    // Runs before ProcessSourceMenuSelection, so the target editor is chosen from
                    // the already-checked VariableB.
                    this.ConfirmTypesMatch(item.ValueType);
                }
                this.ProcessSourceMenuSelection(item, expression);
                this.ExpressionWasModified();
            }
        }

        /// <summary>
        /// Clears the target (value, path, Guid and caption) when it does not fit the new source
        /// type. For example, an Integer source with VariableB "12" keeps it, while "abc" fails
        /// double.TryParse and is cleared. Date, time and the other unlisted types are not checked,
        /// so their VariableB is kept.
        /// </summary>
        void ConfirmTypesMatch(LogicMenuItem.ExpressionType expressionType)
        {
            LogicExpression expression = _Expressions[_SelectedIndex];

            if (expression != null)
            {
                if (expressionType == LogicMenuItem.ExpressionType.DataServerValue && String.IsNullOrEmpty(expression.VariableADataServerPath))
                {
                    SetVariableBValues(string.Empty,string.Empty, Guid.Empty);
                    TargetSplitCaption.Text = "";
                    ExpressionWasModified();
                    return;
                }
                switch (expressionType)
                {
                    case LogicMenuItem.ExpressionType.String:
                    case LogicMenuItem.ExpressionType.StringChoice:
                    case LogicMenuItem.ExpressionType.SingleStringChoice:
                        // VariableB is kept only if it is already a double-quoted literal or a
                        // data-server pointer; any other leftover value from a previous type is
                        // cleared.
                        if (!expression.VariableB.StartsWith("\"") && String.IsNullOrEmpty(expression.VariableBDataServerPath))
                        {
                            SetVariableBValues(string.Empty,string.Empty, Guid.Empty);
                            TargetSplitCaption.Text = "";
                            ExpressionWasModified();
                            return;
                        }
                        break;
                }
                if (expressionType == LogicMenuItem.ExpressionType.Decimal || expressionType == LogicMenuItem.ExpressionType.Double || expressionType == LogicMenuItem.ExpressionType.Integer || expressionType == LogicMenuItem.ExpressionType.NumericChoice)
                {
                    double outValue = 0.0;
                    if (!double.TryParse(expression.VariableB, out outValue))
                    {
                        SetVariableBValues(string.Empty,string.Empty, Guid.Empty);
                        TargetSplitCaption.Text = "";
                        ExpressionWasModified();
                        return;
                    }
                }
                if (expressionType == LogicMenuItem.ExpressionType.Boolean)
                {
                    // With this || the test is true for every value, because nothing starts with
                    // both T and F, so a boolean source always clears VariableB.
                    if (!expression.VariableB.ToUpper().StartsWith("T") || !expression.VariableB.ToUpper().StartsWith("F"))
                    {
                        SetVariableBValues(string.Empty,string.Empty, Guid.Empty);
                        TargetSplitCaption.Text = "";
                        ExpressionWasModified();
                        return;
                    }
                }
            }
        }

        /// <summary>
        /// The stored path has its '~' segments removed by GetValuePath before it is passed as the
        /// dialog's starting selection. Callers treat a null result as no selection.
        /// </summary>
        BackboneDataPointer GetDataServerPathDialog(string path)
        {
            BackboneDataPointer ptr = PlaylistUtil.SelectDataSource(this,LocalServer, GetValuePath(path));
            
            return ptr;
        }

        /// <summary>
        /// Shared by menu clicks and by LoadSourceSplitButton. It sets the caption, preferring
        /// FriendlyName, and the image. An item with a path also sets VariableA unless the row
        /// holds a data-server pointer, rebuilds the target menu and its handlers, and picks the
        /// target editor. An item with no path changes only the caption and image.
        /// </summary>
        void ProcessSourceMenuSelection(LogicMenuItem item, LogicExpression expression)
        {
            if (item != null)
            {
                _SourceItemSelection = item;
                if (String.IsNullOrEmpty(item.FriendlyName))
                {
                    SourceSplitCaption.Text = item.ExpressionPath;
                }
                else
                {
                    SourceSplitCaption.Text = item.FriendlyName;
                }

                GetSplitButtonImage(SourceSplitImage, item);

                if (!String.IsNullOrEmpty(item.ExpressionPath))
                {
                    if (expression != null && String.IsNullOrEmpty(expression.VariableADataServerPath))
                    {
                        SetVariableAValues(item.ExpressionPath, string.Empty, Guid.Empty);
                    }

                    // The target menu is rebuilt here, and that resets the comparer text to the
                    // first entry of the new set; BuildEditorsFromExpression sets the stored
                    // comparer text afterwards.
                    this.SetupTargetSplitButton(item);

                    this.SetupTargetButtonMenuEvents(TargetSplitButton.Items);

                    this.SetTargetSplitEditorType(expression);

                    this.EnableEditControl(this.ComparerBtn);
                }
            }
        }

        /// <summary>
        /// The tests run in order, so a quoted value wins over a data-server path. For example,
        /// with a String source, "ThisItem.Title" with no path returns String, which
        /// SetTargetSplitEditorType maps to the caption view, while "12" returns UseEditor.
        /// </summary>
        LogicMenuItem.ExpressionType GetProperEditorType(LogicExpression expression)
        {
            // Empty or quoted values (double or single quote) use the inline editor. A data-server
            // path selects the pointer editor. Text that is not a number, such as a menu path,
            // falls back to the source value type. A plain number also uses the inline editor.
            if (String.IsNullOrEmpty(expression.VariableB) || expression.VariableB.StartsWith("\"") || expression.VariableB.StartsWith("'"))
            {
                return LogicMenuItem.ExpressionType.UseEditor;
            }

            // This result falls to the default case in SetTargetSplitEditorType, so a pointer
            // target shows the caption view.
            if (!String.IsNullOrEmpty(expression.VariableBDataServerPath))
            {
                return LogicMenuItem.ExpressionType.DataServerValue;
            }

            double value;

            if (!Double.TryParse(expression.VariableB, out value))
            {
                return _SourceItemSelection.ValueType;
            }
            return LogicMenuItem.ExpressionType.UseEditor;
        }

        /// <summary>
        /// The target menu is rebuilt for every source selection, so the new leaves need fresh
        /// handlers.
        /// </summary>
        void SetupTargetButtonMenuEvents(ItemCollection itemCollection)
        {
            foreach (Object obj in itemCollection)
            {
                MenuItem menu = obj as MenuItem;
                if (menu != null)
                {
                    if (!menu.HasItems)
                    {
                        menu.Click += new RoutedEventHandler(TargetMenuItemClick);
                    }
                    else
                    {
                        this.SetupTargetButtonMenuEvents(menu.Items);
                    }
                }
            }
        }

        /// <summary>
        /// Click handler for the target button itself, as opposed to its menu entries.
        /// </summary>
        void TargetButtonClick(object sender, RoutedEventArgs e)
        {
            if (CurrentEditor == null)
            {
                LogicExpression exp = _Expressions[_SelectedIndex];
                // A row bound to a data-server value reopens the pointer dialog on click; other
                // rows pop up the target menu. A click while an inline editor is shown is
                // swallowed.
                if (exp == null || !String.IsNullOrEmpty(exp.VariableBDataServerPath))
                {
                    if (GetVariableBDataPointer(_Expressions[_SelectedIndex]))
                    {
                        ExpressionWasModified();
                    }
                }
                else
                {
                    if (this.TargetSplitButton.ContextMenu != null)
                    {
                        this.TargetSplitButton.ContextMenu.MinWidth = this.TargetSplitButton.ActualWidth + 4;
                        this.TargetSplitButton.ContextMenu.PlacementTarget = this.TargetSplitButton;
                        this.TargetSplitButton.ContextMenu.IsOpen = true;
                    }
                }
            }
            else
            {
                e.Handled = true;
            }
        }

        /// <summary>
        /// Handles a leaf chosen in the target menu. For a data-server entry the dialog runs first;
        /// a cancel with no pointer leaves the row and editors unchanged. Otherwise the selection
        /// is applied and the change recorded.
        /// </summary>
        void TargetMenuItemClick(object sender, RoutedEventArgs e)
        {
            LogicMenuItem item = sender as LogicMenuItem;
            if (item != null)
            {
                if (item.ValueType == LogicMenuItem.ExpressionType.DataServerEditor)
                {
                    if (!GetVariableBDataPointer(_Expressions[_SelectedIndex]))
                        return;

                }
                this.ProcessTargetMenuSelection(item, _Expressions[_SelectedIndex]);
                this.ExpressionWasModified();
            }
        }

        /// <summary>
        /// Writes the three source fields together on the row at _SelectedIndex, not on a passed
        /// row. Plain values pass an empty path and Guid.Empty, which drops any earlier pointer.
        /// </summary>
        void SetVariableAValues(string value, string serverPath, Guid serverGuid)
        {
            LogicExpression exp = _Expressions[_SelectedIndex];
            if (exp != null)
            {
                exp.VariableA = value;
                exp.VariableADataServerGuid = serverGuid;
                exp.VariableADataServerPath = serverPath;
            }
        }

        /// <summary>
        /// Writes the three target fields together on the row at _SelectedIndex.
        /// GetProperEditorType and TargetButtonClick test VariableBDataServerPath, so clearing the
        /// path takes a row out of pointer mode.
        /// </summary>
        void SetVariableBValues(string value, string serverPath, Guid serverGuid)
        {
            LogicExpression exp = _Expressions[_SelectedIndex];
            if (exp != null)
            {
                exp.VariableB = value;
                exp.VariableBDataServerGuid = serverGuid;
                exp.VariableBDataServerPath = serverPath;
            }
        }

        /// <summary>
        /// Returns the value with every '~'-led 38-character segment cut out, or an empty string
        /// for null or empty input. For example "A~" followed by 37 characters and then "B" becomes
        /// "AB".
        /// </summary>
        string GetValuePath(string value)
        {
            if (!string.IsNullOrEmpty(value))
            {
                string id = value;
                while (id.Contains('~'))
                {
                    string left = id.Substring(0, id.IndexOf('~'));
                    // Each '~' is taken to open a 38-character segment (the '~' plus 37 more) that
                    // is cut out; the loop repeats until no '~' is left. A '~' with fewer than 37
                    // characters after it makes Substring throw.
                    string right = id.Substring(id.IndexOf('~') + 38);
                    id = left + right;
                }
                return id;
            }
            return string.Empty;
        }

        /// <summary>
        /// Example: "x~abcd~y" first becomes "abcd~y"; the next '~' is at index 4, so the text up
        /// to index 3 gives "abc". With no '~' left, "abc" is returned. Null or empty input returns
        /// an empty string.
        /// </summary>
        string GetValueGuid(string value)
        {
            if (!String.IsNullOrEmpty(value))
            {
                string id = value;
                while (id.Contains('~'))
                {
                    id = id.Substring(id.IndexOf('~') + 1);
                    // Skips past the first '~' and keeps the text up to one character before the
                    // next '~', repeating while any '~' remains. A lone '~' makes IndexOf return
                    // -1 and Substring throw.
                    id = id.Substring(0, id.IndexOf('~') - 1);
                }
                return id;
            }
            return string.Empty;
        }

        /// <summary>
        /// Plain entries, such as a metadata path or CurrentDate, put their path in VariableB and
        /// their name in the caption. Editor entries leave VariableB to the editor, and a
        /// data-server entry only shows its name. The entry's type then picks the editor; a plain
        /// entry's value type falls to the caption view.
        /// </summary>
        void ProcessTargetMenuSelection(LogicMenuItem item, LogicExpression expression)
        {
            if (item != null)
            {
                if (item.ValueType != LogicMenuItem.ExpressionType.DataServerEditor && item.ValueType != LogicMenuItem.ExpressionType.UseEditor && item.ValueType != LogicMenuItem.ExpressionType.UseStringEditor)
                {
                    if (String.IsNullOrEmpty(item.FriendlyName))
                    {
                        TargetSplitCaption.Text = item.ExpressionPath;
                    }
                    else
                    {
                        TargetSplitCaption.Text = item.FriendlyName;
                    }
                    SetVariableBValues(item.ExpressionPath, string.Empty, Guid.Empty);
                }
                else
                {
                    if (item.ValueType == LogicMenuItem.ExpressionType.DataServerEditor)
                    {
                        this.TargetSplitCaption.Text = item.FriendlyName;
                    }
                }
                GetSplitButtonImage(TargetSplitImage, item);
                this.SetTargetSplitEditorType(item.ValueType,  expression);
            }
        }
        #endregion

        #region Target Button State

        public enum TargetSplitButtonState { Default, StringEdit, DateEdit, TimeEdit, TimespanEdit, IntegerEditor, DoubleEditor, StringChoiceEditor, ChoiceEditor, DataServerEditor, DataServerValue }
        /// <summary>
        /// Holds the last non-Default state set by SetNewTargetSplitButtonState.
        /// </summary>
        TargetSplitButtonState _TargetButtonState = TargetSplitButtonState.Default;


        /// <summary>
        /// Replaces the editor inside the TargetSplitButton so that it matches
        /// the type of the new state.
        /// </summary>
        void SetNewTargetSplitButtonState(TargetSplitButtonState state)
        {
            // Default does not overwrite _TargetButtonState, so the last real editor state
            // survives a reset to the caption view.
            if (state != TargetSplitButtonState.Default)
            {
                _TargetButtonState = state;
            }

            // While an inline editor is shown, the list and the button give up focus so keystrokes
            // go to the editor.
            this.ExpressionList.Focusable = state == TargetSplitButtonState.Default ? true : false;
            this.TargetSplitButton.Focusable = state == TargetSplitButtonState.Default ? true : false; ;
            TargetSplitCaption.Visibility = state == TargetSplitButtonState.Default ? Visibility.Visible : Visibility.Collapsed;
            TargetSplitImage.Visibility = state == TargetSplitButtonState.Default ? Visibility.Visible : Visibility.Collapsed;

            // Remove the current editor before setting the new state.
            if (CurrentEditor != null)
            {
                TargetSplitPanel.Children.Remove(CurrentEditor);
                CurrentEditor = null;
            }
            // The caption stores quoted text such as 'abc', and the editors are seeded with the
            // bare value abc.
            string value = RemoveSingleQuotes(TargetSplitCaption.Text);
            // Each editor case creates a new control through a Target*Edit helper, stores it in
            // CurrentEditor and adds it to TargetSplitPanel; TimeEdit and TimespanEdit both use
            // the time editor with seconds.
            switch (state)
            {
                case TargetSplitButtonState.StringEdit:
                    TargetTextEdit(value);
                    break;
                case TargetSplitButtonState.DateEdit:
                    TargetDateEdit(value);
                    break;
                case TargetSplitButtonState.TimeEdit:
                    TargetTimeEdit(value, true);
                    break;
                case TargetSplitButtonState.TimespanEdit:
                    TargetTimeEdit(value, true);
                    break;
                case TargetSplitButtonState.IntegerEditor:
                    int valInt;
                    // Values that do not parse, such as a path or an empty caption, seed the
                    // numeric editors with 0.
                    if (!int.TryParse(value, out valInt))
                    {
                        valInt = 0;
                    }
                    TargetIntegerEdit(valInt);
                    break;
                case TargetSplitButtonState.DoubleEditor:
                    double valDouble;
                    if (!double.TryParse(value, out valDouble))
                    {
                        valDouble = 0.0;
                    }
                    TargetDoubleEdit(valDouble);
                    break;
                // No control is hosted for this state; focus, caption and image are turned back on
                // after the lines above hid them.
                case TargetSplitButtonState.DataServerEditor:
                    this.TargetSplitButton.Focusable = true;
                    TargetSplitCaption.Visibility = Visibility.Visible;
                    TargetSplitImage.Visibility = Visibility.Visible;
                    break;
                // Both choice states build their list from _SourceItemSelection, so a source must
                // be chosen first.
                case TargetSplitButtonState.StringChoiceEditor:
                case TargetSplitButtonState.ChoiceEditor:
                    TargetChoiceEdit(_SourceItemSelection);
                    break;
                // For the caption view the modification check is rerun; it returns early while
                // _ListBoxSelecting is set.
                default:
                    this.ExpressionWasModified();
                    break;
            }
        }

        /// <summary>
        /// Strips at most one leading and one trailing single quote, each on its own: "'abc'" gives
        /// "abc", "'abc" gives "abc", and "''" gives "" after both steps.
        /// </summary>
        string RemoveSingleQuotes(string value)
        {
            if (value.StartsWith("'"))
            {
                value = value.Substring(1);
            }
            if (value.EndsWith("'"))
            {
                value = value.Substring(0, value.Length - 1);
            }
            return value;
        }

        /// <summary>
        /// Wraps the text in single quotes without escaping anything inside: "abc" becomes "'abc'".
        /// </summary>
        string QuotedString(string s)
        {
            return string.Format("{0}{1}{2}", "'", s, "'");
        }
        #endregion

        #region Target Button Editors

        /// <summary>
        /// Hosts a spin editor for Decimal and Double targets. The value is set before ValueChanged
        /// is hooked, so seeding the editor does not write back into the row; later changes go
        /// through NumericEd_ValueChanged.
        /// </summary>
        void TargetDoubleEdit(double value)
        {
            this.CurrentEditor = new Daltemex.Controls.SpinEdit();

            Daltemex.Controls.SpinEdit edit = this.CurrentEditor as Daltemex.Controls.SpinEdit;            
            var numEdit = edit as SpinEdit;
            if (numEdit != null)
            {
                numEdit.Focusable = true;
                // The default minimum would block negative values, so it is lowered to the
                // smallest double.
                numEdit.Minimum = Double.MinValue;
                numEdit.Value = Convert.ToDouble(value);
                numEdit.ValueChanged += new RoutedPropertyChangedEventHandler<double?>(NumericEd_ValueChanged);
                this.TargetSplitPanel.Children.Add(numEdit);
                numEdit.Focus();
            }
        }

        /// <summary>
        /// Same as TargetDoubleEdit but with ForceInteger set; the minimum is not changed here.
        /// </summary>
        void TargetIntegerEdit(int value)
        {
            this.CurrentEditor = new Daltemex.Controls.SpinEdit();

            Daltemex.Controls.SpinEdit edit = this.CurrentEditor as Daltemex.Controls.SpinEdit;            
            var numEdit = edit as SpinEdit;
            if (numEdit != null)
            {
                numEdit.Value = Convert.ToDouble(value);
                numEdit.ForceInteger = true;
                numEdit.Focusable = true;
                numEdit.ValueChanged += new RoutedPropertyChangedEventHandler<double?>(NumericEd_ValueChanged);
                this.TargetSplitPanel.Children.Add(numEdit);
                numEdit.Focus();
            }
        }

        /// <summary>
        /// The box is added and filled before TextChanged is hooked, so the initial value is not
        /// sent through TextboxDataChanged. Unlike the numeric editors, it is not given focus.
        /// </summary>
        void TargetTextEdit(string value)
        {            
            this.CurrentEditor = new TextBox();
            TextBox textbox = this.CurrentEditor as TextBox;
            if (textbox != null)
            {
                textbox.HorizontalAlignment = HorizontalAlignment.Stretch;
                textbox.HorizontalContentAlignment = HorizontalAlignment.Stretch;
                textbox.VerticalAlignment = VerticalAlignment.Center;
                textbox.MaxLines = 1;
                textbox.Margin = new Thickness(0);
                this.TargetSplitPanel.Children.Add(textbox);
                textbox.Text = value;
                textbox.TextChanged += TextboxDataChanged;
            }
        }

        /// <summary>
        /// Fills a combo from the source item's comma-separated Format, trimming each entry; a
        /// Boolean source has its Format replaced on the menu item itself by localized Yes and No.
        /// The handler is hooked before the initial selection, so reaching this through a menu
        /// click writes the selected entry into VariableB, while a row rebuild under
        /// _ListBoxSelecting does not.
        /// </summary>
        void TargetChoiceEdit(LogicMenuItem item)
        {
            this.CurrentEditor = new ComboBox();
            ComboBox combo = this.CurrentEditor as ComboBox;
            if (combo != null)
            {
                if (item.ValueType == LogicMenuItem.ExpressionType.Boolean)
                    item.Format = $"{Localized.GetStringFromEnum(Localized.YesNoEnum.Yes)},{Localized.GetStringFromEnum(Localized.YesNoEnum.No)}";
                string[] items = item.Format.Split(',');
                foreach (string str in items)
                {
                    combo.Items.Add(str.Trim());
                }
                combo.SelectionChanged += ComboSelectionChanged;
                // Quotes are stripped before the value is matched against the choice list, so
                // 'Monday' or "Monday" both select Monday. An unmatched value selects the first
                // entry.
                string value = RemoveSingleQuotes(_Expressions[_SelectedIndex].VariableB);
                if (!String.IsNullOrEmpty(value))
                {
                    for (int index = 0; index < combo.Items.Count; index++)
                    {
                        string chk = combo.Items[index].ToString();
                        // The match is ordinal and case-sensitive after double quotes are removed,
                        // so "monday" does not select "Monday".
                        if (chk.Equals(value.Replace("\"","")))
                        {
                            combo.SelectedIndex = index;
                            break;
                        }
                    }
                }
                if (combo.SelectedIndex == -1)
                {
                    combo.SelectedIndex = 0;
                }
                this.TargetSplitPanel.Children.Add(combo);
            }
        }

        /// <summary>
        /// Hosts a time editor seeded from the bare value; callers pass showSeconds = true, so the
        /// TimeFull mode is used. ValueChanged is hooked before Value is assigned, so any event
        /// from that assignment reaches dt_ValueChanged, which writes to the row only when
        /// _ListBoxSelecting is clear.
        /// </summary>
        void TargetTimeEdit(string value, bool showSeconds)
        {
            this.CurrentEditor = new Daltemex.Controls.DateTimeEditor();
            DateTimeEditor dt = this.CurrentEditor as DateTimeEditor;
            if (dt != null)
            {
                if (!showSeconds)
                {
                    dt.DateTimeType = DateTimeEditTypeEnum.Time;
                }
                else
                {
                    dt.DateTimeType = DateTimeEditTypeEnum.TimeFull;
                }
                dt.ValueChanged += new EventHandler(dt_ValueChanged);

                DateTime timeValue;
                DateTime today = DateTime.Now;
                // This value is overwritten by TryParse's out parameter and only shows the
                // fallback shape, which is the current time with seconds zeroed.
                timeValue = new DateTime(today.Year, DateTime.Now.Month, DateTime.Now.Day, DateTime.Now.Hour, DateTime.Now.Minute, 0);

                // The value arrives without quotes, so for example "14:30:00" parses to today at
                // that time; text that does not parse gives the current time with seconds zeroed.
                if (!DateTime.TryParse(value, out timeValue))
                    dt.Value = new DateTime(DateTime.Now.Year, DateTime.Now.Month, DateTime.Now.Day, DateTime.Now.Hour, DateTime.Now.Minute, 0);
                else
                    dt.Value = timeValue;

                dt.HorizontalAlignment = HorizontalAlignment.Stretch;
                dt.VerticalAlignment = VerticalAlignment.Top;
                dt.Margin = new Thickness(0, -1, 0, -1);
                this.TargetSplitPanel.Children.Add(dt);
            }
        }

        /// <summary>
        /// Formats only the time of day and always writes the caption; VariableB is written only
        /// outside a programmatic refresh. For example, 14:30:05 in TimeFull mode gives '14:30:05'.
        /// </summary>
        void dt_ValueChanged(object sender, EventArgs e)
        {
            TimeSpan time = (sender as DateTimeEditor).Value.TimeOfDay;
            if ((sender as DateTimeEditor).DateTimeType == DateTimeEditTypeEnum.Time)
            {
                // Pads to two digits and wraps the value in single quotes, for example 9:05:07
                // becomes '09:05:07' in the TimeFull mode used here.
                TargetSplitCaption.Text = string.Format("{0}{1}:{2}{3}", "'", time.Hours < 10 ? "0" + time.Hours.ToString() : time.Hours.ToString(), time.Minutes < 10 ? "0" + time.Minutes.ToString() : time.Minutes.ToString(), "'");
            }
            else
            {
                TargetSplitCaption.Text = string.Format("{0}{1}:{2}:{3}{4}", "'", time.Hours < 10 ? "0" + time.Hours.ToString() : time.Hours.ToString(), time.Minutes < 10 ? "0" + time.Minutes.ToString() : time.Minutes.ToString(), time.Seconds < 10 ? "0" + time.Seconds.ToString() : time.Seconds.ToString(), "'");
            }
            if (!_ListBoxSelecting)
            {
                SetVariableBValues(TargetSplitCaption.Text, string.Empty, Guid.Empty);
            }
            ExpressionWasModified();
        }

        /// <summary>
        /// Hosts a date editor seeded from a bare yyyy-MM-dd value or today's date. A part that
        /// fails int.TryParse sets its out value to 0, so the DateTime constructor throws and the
        /// catch keeps today's date.
        /// </summary>
        void TargetDateEdit(string value)
        {
            this.CurrentEditor = new Daltemex.Controls.DateTimeEditor();
            DateTimeEditor dt = this.CurrentEditor as DateTimeEditor;
            if (dt != null)
            {
                dt.DateTimeType = DateTimeEditTypeEnum.Date;
                dt.IsCalendarVisible = true;
                // Of the two Date_ValueChanged overloads, EventHandler binds to the one taking
                // EventArgs, not the RoutedEventArgs one.
                dt.ValueChanged += new EventHandler(Date_ValueChanged);

                dt.HorizontalAlignment = HorizontalAlignment.Stretch;
                dt.VerticalContentAlignment = VerticalAlignment.Center;
                dt.Margin = new Thickness(0, -1, 0, -1);
                dt.IsUpDownVisible = true;
                dt.IsCalendarVisible = true;

                DateTime dateOnly;
                dateOnly = DateTime.Now;
                if (!String.IsNullOrEmpty(value))
                {
                    try
                    {
                        // The value is read as fixed positions yyyy-MM-dd, for example 2024-03-07
                        // gives year 0..3, month 5..6 and day 8..9. Short or invalid input throws
                        // and keeps today's date.
                        string year = value.Substring(0, 4);
                        int yearVal;
                        yearVal = DateTime.Now.Year;
                        int.TryParse(year, out yearVal);
                        string month = value.Substring(5, 2);
                        int monthVal;
                        monthVal = DateTime.Now.Month;
                        int.TryParse(month, out monthVal);
                        string day = value.Substring(8, 2);
                        int dayVal;
                        dayVal = DateTime.Now.Day;
                        int.TryParse(day, out dayVal);
                        dateOnly = new DateTime(yearVal, monthVal, dayVal);
                    }
                    catch (Exception)
                    {
                    }
                }
                dt.Value = dateOnly;
                this.TargetSplitPanel.Children.Add(dt);
            }
        }

        /// <summary>
        /// Stores the date as quoted 'yyyy-MM-dd'; once RemoveSingleQuotes strips the quotes,
        /// TargetDateEdit reads it back by the same fixed positions.
        /// </summary>
        void Date_ValueChanged(object sender, EventArgs e)
        {
            string date = (sender as DateTimeEditor).Value.ToString("yyyy-MM-dd").Trim();

            TargetSplitCaption.Text = string.Format("{0}{1}{2}", "'", date, "'");

            if (!_ListBoxSelecting)
            {
                SetVariableBValues(TargetSplitCaption.Text, string.Empty, Guid.Empty);
            }
            ExpressionWasModified();
        }

        /// <summary>
        /// SelectedValue is the chosen string entry. It runs for the initial selection set in
        /// TargetChoiceEdit as well as for user changes.
        /// </summary>
        void ComboSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (!_ListBoxSelecting)
            {
                string value = (sender as ComboBox).SelectedValue.ToString();
                // String choices are stored quoted ('x'), and numeric or boolean choices are
                // stored bare.
                if (_SourceItemSelection.ValueType == LogicMenuItem.ExpressionType.StringChoice || _SourceItemSelection.ValueType == LogicMenuItem.ExpressionType.SingleStringChoice)
                {
                    SetVariableBValues(QuotedString(value), string.Empty, Guid.Empty);
                }
                else
                {
                    SetVariableBValues(value, string.Empty, Guid.Empty);
                }
            }
            ExpressionWasModified();
        }

        /// <summary>
        /// The spin editor's text is shown as the caption and stored bare in VariableB, without
        /// quotes.
        /// </summary>
        void NumericEd_ValueChanged(object sender, RoutedEventArgs e)
        {
            TargetSplitCaption.Text = (sender as Daltemex.Controls.SpinEdit).ToString();
            if (!_ListBoxSelecting)
            {
                
                SetVariableBValues(TargetSplitCaption.Text, string.Empty, Guid.Empty);
            }
            ExpressionWasModified();
        }

        /// <summary>
        /// The same date formatting for a DevComponents DateTimeInput sender; Value.Value reads its
        /// nullable value.
        /// </summary>
        void Date_ValueChanged(object sender, RoutedEventArgs e)
        {
            string date = (sender as DevComponents.WpfEditors.DateTimeInput).Value.Value.ToString("yyyy-MM-dd").Trim();

            TargetSplitCaption.Text = string.Format("{0}{1}{2}", "'", date, "'");

            if (!_ListBoxSelecting)
            {
                SetVariableBValues(TargetSplitCaption.Text, string.Empty, Guid.Empty);
            }
            ExpressionWasModified();
        }

        /// <summary>
        /// Filters typed text and stores it quoted. Writing the filtered text back into the box can
        /// raise TextChanged again when a character was removed; the nested pass finds nothing to
        /// strip.
        /// </summary>
        void TextboxDataChanged(object sender, TextChangedEventArgs e)
        {
            StringBuilder result = new StringBuilder(100);
            TextBox text = sender as TextBox;
            int selectPosition = text.SelectionStart;
            int selectElength = text.SelectionLength;
            var textValue = text.Text;
            // Double quotes and backslashes are removed from typed text so it cannot break the
            // quoted literal, then the result is wrapped in single quotes, for example ab"c
            // becomes 'abc'.
            for (int i = 0; i < textValue.Length; i++)
            {
                char c = textValue[i];
                if (!"\"".Contains(c) && c != '\\')
                {
                    result.Append(c);
                }
            }
            TargetSplitCaption.Text = string.Format("{0}{1}{2}", "'", result.ToString(), "'");
            text.Text = result.ToString();
            // Writing the filtered text back resets the caret, so it is restored and clamped to
            // the shorter text.
            text.SelectionStart = selectPosition <= text.Text.Length ? selectPosition : text.Text.Length;
            if (!_ListBoxSelecting)
            {
                SetVariableBValues(TargetSplitCaption.Text, string.Empty, Guid.Empty);
            }
            ExpressionWasModified();
        }
        #endregion

        #region Edit controls

        /// <summary>
        /// The sender tells which count to raise; there is no upper limit, and the matching delete
        /// button is enabled so the count can be lowered again.
        /// </summary>
        void btnAddBracket_Click(object sender, RoutedEventArgs e)
        {
            LogicExpression exp = _Expressions[_SelectedIndex];
            if (exp != null)
            {
                if (sender == this.btnAddLeftBracket)
                {
                    exp.OpenBrackets++;
                    this.EnableEditControl(this.btnDelLeftBracket);
                }
                else
                {
                    exp.ClosedBrackets++;
                    this.EnableEditControl(this.btnDelRightBracket);
                }

                ExpressionWasModified();
            }
        }

        /// <summary>
        /// Lowers the left or right count of the current row by one and disables its delete button
        /// at 0.
        /// </summary>
        void btnDeleteBracket_Click(object sender, RoutedEventArgs e)
        {
            LogicExpression exp = _Expressions[_SelectedIndex];

            if (exp != null)
            {
                if (sender == this.btnDelLeftBracket)
                {
                    exp.OpenBrackets--;

                    // The delete-bracket buttons are disabled when a count reaches 0, which keeps
                    // the counts from going negative through the UI.
                    if (exp.OpenBrackets == 0)
                    {
                        DisableEditControl(this.btnDelLeftBracket);
                    }
                }
                else
                {
                    exp.ClosedBrackets--;
                    if (exp.ClosedBrackets == 0)
                    {
                        DisableEditControl(this.btnDelRightBracket);
                    }
                }
            }
            ExpressionWasModified();
        }

        /// <summary>
        /// Enables each delete-bracket button only when its dialog-level counter is above zero.
        /// </summary>
        void CheckDeleteBrackets()
        {
            if (_LeftBrackets > 0)
            {
                EnableEditControl(this.btnDelLeftBracket);
            }
            else
            {
                DisableEditControl(this.btnDelLeftBracket);
            }

            if (_RightBrackets > 0)
            {
                EnableEditControl(this.btnDelRightBracket);
            }
            else
            {
                DisableEditControl(this.btnDelRightBracket);
            }
        }

        /// <summary>
        /// The added item is a ComboBoxItem whose ContentStringFormat holds the bare token, for
        /// example "&gt;=", so the row stores the token and not the localized text.
        /// </summary>
        void ComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (_ListBoxSelecting)
            {
                return;
            }

            LogicExpression exp = _Expressions[_SelectedIndex];

            if (exp != null && e.AddedItems.Count > 0)
            {
                exp.Evaluator = (e.AddedItems[0] as ComboBoxItem).ContentStringFormat;
            }

            ExpressionWasModified();
        }
        
        /// <summary>
        /// Pairs IsEnabled with full opacity; DisableEditControl dims to half, the same values
        /// btnIsEnabledChanged uses.
        /// </summary>
        void EnableEditControl(UIElement ctrl)
        {
            ctrl.IsEnabled = true;
            ctrl.Opacity = 1;
        }

        void DisableEditControl(UIElement ctrl)
        {
            ctrl.IsEnabled = false;
            ctrl.Opacity = 0.5;
        }

        void ExpressionWasModified()
        {
            // Programmatic refreshes set _ListBoxSelecting, and this early return keeps them from
            // marking the dialog modified or restarting validation.
            if (_ListBoxSelecting)
            {
                return;
            }

            // Validation is only rescheduled while a row is selected; with no selection only the
            // clear-button state is refreshed.
            if (this.ExpressionList.SelectedItem != null)
            {
                this.Modified = true;
                this.ValidationTimerStop();
                this.ValidationTimerStart();
            }

            this.CheckClearButtonState();
        }
       
        /// <summary>
        /// A row with no continuation gets the localized And before the new row is added after it;
        /// an existing Or is kept. The combo is not updated here, since selecting the new row
        /// rebuilds the editors.
        /// </summary>
        void btnAddRow_Click(object sender, RoutedEventArgs e)
        {
            if (String.IsNullOrEmpty(_Expressions[_SelectedIndex].ContinuationANDOR))
                _Expressions[_SelectedIndex].ContinuationANDOR = Properties.Resources.And;
            InitializeNewLine();
        }

        void btnDelRow_Click(object sender, RoutedEventArgs e)
        {
            DeleteCurrentLine();
        }
        #endregion

        #region ExpressionList helpers

        /// <summary>
        /// Builds the Edit Fields from a selected Expression
        /// </summary>
        void BuildEditorsFromExpression(LogicExpression expression)
        {
            // Everything is reset first, so a row without a source simply keeps the reset state.
            InitializeEditors();

            if (expression == null || String.IsNullOrEmpty(expression.VariableA))
            {
                return;
            }

            this.EnableEditControl(this.btnDelRow);

            DisableEditControl(this.btnDelLeftBracket);

            if (expression.OpenBrackets > 0)
            {
                this.EnableEditControl(this.btnDelLeftBracket);
            }

            this.EnableEditControl(this.btnAddRightBracket);

            if (expression.ClosedBrackets > 0)
            {
                this.EnableEditControl(this.btnDelRightBracket);
            }

            // The row's continuation is matched against the combo's entries, which are the
            // localized blank, And and Or strings.
            this.cbAndOr.SelectedItem = expression.ContinuationANDOR;

            if (!String.IsNullOrEmpty(this.cbAndOr.Text))
            {
                this.EnableEditControl(this.btnAddRow);
            }

            // The caption gets the stored target before the source is loaded, so the editor chosen
            // during source processing is seeded with this value.
            TargetSplitCaption.Text = expression.VariableB;

            // Loading the source also rebuilds the target menu and comparer list for the source
            // type, which the target lookup below needs.
            LoadSourceSplitButton(expression.VariableA);

            LoadTargetSplitButton(expression.VariableB);

            this.EnableEditControl(this.TargetSplitButton);

            // Set after both loads, because rebuilding the comparer list resets its text to the
            // first entry; this shows the row's own comparer.
            this.ComparerBtn.Text = LogicExpressionHelper.ComparerString(expression.Evaluator);
            this.EnableEditControl(this.ComparerBtn);

        }

        /// <summary>
        /// Finds the source menu leaf for a stored source and applies it as if it had been clicked,
        /// without raising a modification. A value that matches no leaf leaves the source side in
        /// its reset state.
        /// </summary>
        void LoadSourceSplitButton(string value)
        {
            LogicMenuItem item;
            // Values starting with "||" are treated as data-server pointers and mapped to the
            // DataServer.Value menu item, which keeps the raw value in AssignedValue.
            if(!value.StartsWith("||"))
                 item = NavigateToSplitButtonMenu(this.SourceSplitButton, value);
            else
            {
                item = NavigateToSplitButtonMenu(this.SourceSplitButton, "DataServer.Value");
                if (item != null)
                {
                    // The raw pointer text is stored on the shared DataServer.Value menu item.
                    item.AssignedValue = value;
                }
            }

            if (item != null)
            {
                SetSourceButtonCaption(item);
                LogicExpression expression = _Expressions[_SelectedIndex];
                if (expression != null)
                {
                    this.ProcessSourceMenuSelection(item, expression);
                }
            }
        }

        void SetSourceButtonCaption(LogicMenuItem item)
        {
            if (item != null)
            {
                if (!String.IsNullOrEmpty(item.FriendlyName))
                {
                    SourceSplitCaption.Text = item.FriendlyName;
                }
                else
                {
                    SourceSplitCaption.Text = item.ExpressionPath;
                }
            }
        }

        void SetTargetButtonCaption(LogicMenuItem item)
        {
            if (item != null)
            {
                if (!String.IsNullOrEmpty(item.FriendlyName))
                {
                    TargetSplitCaption.Text = item.FriendlyName;
                }
                else
                {
                    TargetSplitCaption.Text = item.ExpressionPath;
                }
            }
        }

        /// <summary>
        /// Finds the target menu leaf for a stored target. "||" values map to the DataServer.Value
        /// entry; others are looked up by path, and a miss such as a typed literal falls back to
        /// the Default.Editor entry.
        /// </summary>
        void LoadTargetSplitButton(string value)
        {
            LogicMenuItem item;
            if (value.StartsWith("||"))
            {
                item = NavigateToSplitButtonMenu(this.TargetSplitButton, "DataServer.Value");
                if (item != null)
                {
                    item.AssignedValue = value;
                }
            }
            else
            {
                item = NavigateToSplitButtonMenu(this.TargetSplitButton, value);
            }

            // A value that matches no menu path, for example a typed literal, falls back to the
            // inline editor item.
            if (item == null)
            {
                item = NavigateToSplitButtonMenu(this.TargetSplitButton, "Default.Editor");
            }

            if (item != null)
            {
                // The caption gets the raw stored value before processing, so the editor that is
                // created next is seeded from it.
                TargetSplitCaption.Text = value;
                this.ProcessTargetMenuSelection(item, _Expressions[_SelectedIndex]);
            }
        }

        LogicMenuItem NavigateToSplitButtonMenu(MoxieSplitButton splitButton, string path)
        {
            LogicMenuItem item = FindMenuItem(path, splitButton.Items);
            return item;
        }
                
        /// <summary>
        /// Depth-first search over leaf items only. The first leaf whose ExpressionPath equals p
        /// wins, and submenu headers are never matched.
        /// </summary>
        LogicMenuItem FindMenuItem(string p, ItemCollection itemCollection)
        {
            foreach (Object obj in itemCollection)
            {
                MenuItem menu = obj as MenuItem;
                if (menu != null)
                {
                    if (menu.HasItems)
                    {
                        object item = this.FindMenuItem(p, menu.Items);

                        if (item != null)
                        {
                            return item as LogicMenuItem;
                        }
                    }
                    else
                    {
                        LogicMenuItem item = menu as LogicMenuItem;

                        if (item != null && item.ExpressionPath == p)
                        {
                            return (LogicMenuItem)menu;
                        }
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Both user clicks and programmatic selection changes arrive here; this is where
        /// _SelectedIndex follows the list's selection.
        /// </summary>
        void ExpressionList_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (_ListBoxSelectionLost)
            {
                return;
            }

            ListView lb = sender as ListView;
            if (lb != null)
            {
                if (lb.SelectedItem != null)
                {
                    _SelectedIndex = lb.SelectedIndex;
                    // The editors are rebuilt from the stored row with the flag set, so their
                    // change handlers do not write default values back into that row.
                    _ListBoxSelecting = true;
                    try
                    {
                        this.BuildEditorsFromExpression((LogicExpression)lb.SelectedItem);
                    }
                    finally
                    {
                        _ListBoxSelecting = false;
                    }
                }
                else
                {
                    // WPF may clear the selection, for example when the clicked item is removed.
                    // The last index is selected again, and _ListBoxSelectionLost stops this
                    // handler from running again on that change.
                    if (_SelectedIndex != -1)
                    {
                        try
                        {
                            _ListBoxSelectionLost = true;
                            lb.SelectedIndex = _SelectedIndex;
                        }
                        finally
                        {
                            _ListBoxSelectionLost = false;
                        }
                    }
                }
            }
        }
        #endregion

        #region OK and Cancel

        /// <summary>
        /// Setting DialogResult closes a modal dialog; the caller then reads Expressions.
        /// </summary>
        void btnOk_Click(object sender, RoutedEventArgs e)
        {
            // Trailing empty rows and a dangling AND/OR are trimmed before the caller reads
            // Expressions.
            this.RemoveLastLineContinuation();
            this.DialogResult = true;
            this.Close();
        }

        /// <summary>
        /// Setting DialogResult to false closes a dialog shown with ShowDialog, and the rows are
        /// left as the caller passed them.
        /// </summary>
        void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = false;
        }
        #endregion

        #region ContextMenus

        /// <summary>
        /// Creates the list's context menu with Copy and Paste entries bound to the application
        /// commands, so each entry's enabled state comes from the CanExecute handlers registered in
        /// InitializeCommands.
        /// </summary>
        ContextMenu CreateContentMenu()
        {
            ContextMenu ctxMenu = new ContextMenu();
            MenuItem itemCopy = new MenuItem();
            itemCopy.Header = Properties.Resources.Copy;
            itemCopy.Command = ApplicationCommands.Copy;
            Image iconCopy = new Image();
            iconCopy.Height = 16;
            iconCopy.Source = ImageDpiHelper.GetImageResourse("Common/Edit/Copy_small");
            itemCopy.Icon = iconCopy;
            ctxMenu.Items.Add(itemCopy);

            MenuItem itemPaste = new MenuItem();
            itemPaste.Header = Properties.Resources.Paste;
            itemPaste.Command = ApplicationCommands.Paste;
            Image iconPaste = new Image();
            iconPaste.Height = 16;

            iconPaste.Source = ImageDpiHelper.GetImageResourse("Common/Edit/Paste_small");
            itemPaste.Icon = iconPaste;
            ctxMenu.Items.Add(itemPaste);

            return ctxMenu;
        }
        #endregion

        #region Validation

        /// <summary>
        /// Parses the filter text with TokenEvaluator and shows the result in ExpStatus: red with
        /// the message on a constructor exception or parse errors, green on success. An empty
        /// string returns false and leaves ExpStatus unchanged.
        /// </summary>
        private bool CheckExpression(String expression)
        {
            if (!String.IsNullOrEmpty(expression))
            {
                TokenEvaluator token;
                try
                {
                    token = new TokenEvaluator(expression);
                }
                catch (Exception ex)
                {
                    ExpStatus.Foreground = System.Windows.Media.Brushes.Red;
                    ExpStatus.Content = Properties.Resources.FailedToBuildExpression + " - " + ex.Message;
                    return false;
                }
                if (token.AnyErrors)
                {
                    ExpStatus.Foreground = System.Windows.Media.Brushes.Red;
                    ExpStatus.Content = token.LastErrorMessage;
                    return false;
                }
                ExpStatus.Foreground = System.Windows.Media.Brushes.Green;
                ExpStatus.Content = Properties.Resources.ValidExpression;

                return true;
            }
            return false;
        }

        /// <summary>
        /// The timer is stopped first so each start produces a single tick.
        /// </summary>
        private void ValidationTimer_Tick(object sender, EventArgs e)
        {
            ValidationTimerStop();

            // A single row with no source and no brackets counts as "no rules", so OK stays
            // enabled without running the evaluator, which would reject the empty filter.
            if (_Expressions.Count == 1 && String.IsNullOrEmpty(_Expressions[0].VariableA) && _Expressions[0].OpenBrackets + _Expressions[0].ClosedBrackets == 0)
            {
                btnOk.IsEnabled = true;
                return;
            }

            // The whole list is rendered as one filter string and parsed; OK is enabled only when
            // the evaluator builds it without errors.
            btnOk.IsEnabled = CheckExpression(_Expressions.AsLogicFilter());
        }

        void ValidationTimerStart()
        {
            // A new timer is made on every start, so callers stop the old one first. Otherwise a
            // stale timer could still fire. Restarting on each change means validation runs one
            // second after the last edit.
            _ValidationTimer = new DispatcherTimer();
            _ValidationTimer.Interval = new TimeSpan(0, 0, 1);
            _ValidationTimer.Tick += ValidationTimer_Tick;
            _ValidationTimer.Start();
        }

        /// <summary>
        /// Stops and releases the pending validation timer, if any.
        /// </summary>
        void ValidationTimerStop()
        {
            if (_ValidationTimer != null)
            {
                // Unhooking Tick before dropping the reference keeps a stopped timer from calling
                // back into the dialog.
                _ValidationTimer.Tick -= ValidationTimer_Tick;
                _ValidationTimer.Stop();
                _ValidationTimer.IsEnabled = false;
                _ValidationTimer = null;
            }
        }
        #endregion

        #region ContextMenu Commands

        /// <summary>
        /// A new context menu is built for each right-click and opened at the list; Handled keeps
        /// the event from going further.
        /// </summary>
        void ExpressionList_MouseRightButtonUp(object sender, MouseButtonEventArgs e)
        {
            ExpressionList.ContextMenu = CreateContentMenu();
            ExpressionList.ContextMenu.PlacementTarget = ExpressionList;
            ExpressionList.ContextMenu.IsOpen = true;
            e.Handled = true;
        }

        /// <summary>
        /// The bindings are added to the window's collection, so Copy and Paste reach these
        /// handlers when the command is raised from a focused element inside the window.
        /// </summary>
        private void InitializeCommands(UIElement element)
        {
            CommandBindingCollection bindings = element.CommandBindings;
            bindings.Add(new CommandBinding(
                ApplicationCommands.Copy,
                new ExecutedRoutedEventHandler(OnExecuteCopy), new CanExecuteRoutedEventHandler(OnCanExecuteCopy)));
            bindings.Add(new CommandBinding(
                ApplicationCommands.Paste,
                new ExecutedRoutedEventHandler(OnExecutePaste), new CanExecuteRoutedEventHandler(OnCanExecutePaste)));
        }

        /// <summary>
        /// Modified is set even when the clipboard held no usable rows.
        /// </summary>
        void OnExecutePaste(object sender, ExecutedRoutedEventArgs e)
        {
            PasteExpresssion();
            Modified = true;
        }

        /// <summary>
        /// Parses clipboard XML into rows. When rows arrive, blank rows are dropped, the pasted
        /// rows localized, the last row joined to them with And, the two merged, and the list
        /// rebound. Any exception is swallowed, so a failure partway through leaves whatever steps
        /// already ran.
        /// </summary>
        private void PasteExpresssion()
        {
            try
            {
                var xmlString = Clipboard.GetText();
                ObservableCollection<LogicExpression> results = LogicExpressionHelper.FromXML(xmlString);
                if (results != null && results.Count > 0)
                {
                    RemoveBlankExpressions();
                    results = ExpressionHelper.LocalizeExpressions(results);
                    // Before the pasted rows are appended, the current last row is joined to them
                    // with AND.
                    if (_Expressions.Count > 0 && _Expressions[_Expressions.Count - 1].ContinuationANDOR == String.Empty)
                        _Expressions[_Expressions.Count - 1].ContinuationANDOR = Properties.Resources.And;

                    _Expressions = ExpressionHelper.TransferExpressions(results, _Expressions, true);
                    // The merge returns a new collection reference, so the list must be rebound to
                    // see it.
                    ExpressionList.DataContext = _Expressions;
                }
                RemoveBlankExpressions();
            }
            catch (Exception)
            {              
            }
        }

        /// <summary>
        /// Example: rows [A, blank, blank, B] keep A and move to index 1, remove both blanks at
        /// index 1, then keep B, leaving [A, B].
        /// </summary>
        void RemoveBlankExpressions()
        {
            int counter = 0;
            if (_Expressions.Count == 0)
                return;
            while (counter < _Expressions.Count)
            {
                // Rows whose text form is empty are treated as blank and removed; counter advances
                // only when nothing was removed.
                if (_Expressions[counter].ToString().Equals(string.Empty))
                {
                    _Expressions.Remove(_Expressions[counter]);
                }
                else
                {
                    counter++;
                }
            }
        }

        /// <summary>
        /// Reads and parses the clipboard text on each query; any exception, such as the clipboard
        /// being held elsewhere, disables Paste instead of throwing.
        /// </summary>
        void OnCanExecutePaste(object sender, CanExecuteRoutedEventArgs e)
        {
            try
            {
                bool result = false;
                if (Clipboard.ContainsText())
                {
                    var xmlString = Clipboard.GetText();
                    result = IsValidXml(xmlString);
                }
                e.CanExecute = result;
            }
            catch (Exception)
            {
                e.CanExecute = false;
            }
        }

        /// <summary>
        /// Returns true only for text that parses as XML with a root named exactly "rules",
        /// case-sensitive; any parse error returns false.
        /// </summary>
        private bool IsValidXml(string xml)
        {
            try
            {
                var doc = XDocument.Parse(xml);
                // Only XML whose root element is named "rules" enables Paste, which matches the
                // root written by Copy.
                if (doc.Root.Name.LocalName.Equals("rules"))
                    return true;

                return false;
            }
            catch
            {              
                return false;
            }
        }

        void OnExecuteCopy(object sender, ExecutedRoutedEventArgs e)
        {
            CopyExpression();
        }

        /// <summary>
        /// Clears the clipboard and writes the rows as XML. SetDataObject is called with copy set
        /// to true, so the text stays on the clipboard after the application exits. If every
        /// attempt fails, the clipboard is left cleared and no error is shown.
        /// </summary>
        private void CopyExpression()
        {
            try
            {
                Clipboard.Clear();
                // Expressions is used here, which de-localizes the rows, so the copied XML does
                // not depend on the UI language.
                string clip = LogicExpressionHelper.ToXML("rules", this.Expressions).ToString();
                // Up to ten attempts 50 ms apart, because Clipboard.SetDataObject throws when
                // another process holds the clipboard.
                for (int index = 0; index < 10; index++)
                {
                    try
                    {
                        Clipboard.SetDataObject(clip, true);
                        break;
                    }
                    catch
                    {
                    }
                    Thread.Sleep(50);
                }
            }
            catch (Exception)
            {
          
            }
        }

        /// <summary>
        /// Copy is enabled only when the first row has a source, so a list whose first row is blank
        /// cannot be copied even if later rows have sources.
        /// </summary>
        void OnCanExecuteCopy(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = _Expressions.Count > 0 && !string.IsNullOrEmpty(_Expressions[0].VariableA);
        }
        #endregion

        /// <summary>
        /// Focus returns to the list so the context-menu commands route from it;
        /// SetNewTargetSplitButtonState may have made the list unfocusable while an inline editor
        /// was shown.
        /// </summary>
        void ExpressionList_MouseRightButtonDown(object sender, MouseButtonEventArgs e)
        {
            ExpressionList.Focusable = true;
            ExpressionList.Focus();
        }

        /// <summary>
        /// Dims a button to half opacity when it is disabled and restores full opacity when it is
        /// enabled.
        /// </summary>
        void btnIsEnabledChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if ((sender as Button).IsEnabled)
                (sender as Button).Opacity = 1.0;
            else
                (sender as Button).Opacity = 0.5;
        }

        #region Logic Clear, Copy, Paste
        /// <summary>
        /// Replaces all rows with one blank row at index 0 and resets the editors. Modified is set
        /// directly because the reset does not set it unless the list still has a selected row.
        /// </summary>
        void btnClear_Click(object sender, RoutedEventArgs e)
        {
            _Expressions.Clear();
            _Expressions.Add(new LogicExpression());
            _SelectedIndex = 0;
            InitializeEditors();
            Modified = true;
        }

        /// <summary>
        /// Copy button handler; unlike the Copy command, it also sets Modified.
        /// </summary>
        void btnClear_Copy(object sender, RoutedEventArgs e)
        {
            CopyExpression();
            Modified = true;
        }

        void btnClear_Paste(object sender, RoutedEventArgs e)
        {
            PasteExpresssion();
            Modified = true;
        }

        /// <summary>
        /// Hooked in EditorSetup to the transferred collection, and forwards row additions and
        /// removals to CheckClearButtonState.
        /// </summary>
        void _Expressions_CollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            CheckClearButtonState();
        }

        void CheckClearButtonState()
        {
          
        }
        #endregion

        #region Events

        /// <summary>
        /// Opens the comparer menu when the current row exists.
        /// </summary>
        void ComparerBtn_Click(object sender, RoutedEventArgs e)
        {
            LogicExpression exp = _Expressions[_SelectedIndex];
            if (exp != null)
            {
                PopUpComparerMenu();
            }
        }
        /// <summary>
        /// Stores the entry's bare token in the row's Evaluator and shows its localized text on the
        /// button.
        /// </summary>
        void ComparerButtonMenuItemClick(object sender, RoutedEventArgs e)
        {
            LogicExpression exp = _Expressions[_SelectedIndex];
            if (exp != null)
            {
                ComboBoxItem item = sender as ComboBoxItem;
                exp.Evaluator = item.ContentStringFormat;
                this.ComparerBtn.Text = item.Content.ToString();

                this.ExpressionWasModified();
            }
        }
        #endregion
    }
}
