/*
 * WPF options panel that uses itself as its own DataContext. It offers a font family list limited
 * to installed monospace fonts, a fixed list of font sizes, the ScriptEditorSettings object being
 * edited, and an IsReadyForEditing flag that tracks whether ScriptEditorSettingsProcessor holds a
 * settings data item. The constructor runs in a set order: build the XAML, prepare the sample
 * editor, set DataContext, compute the ready flag, then fill the font list. Font size text is
 * checked against NumericValidationRule.NumericPattern, and invalid text is put back to the last
 * valid entry when focus is lost. The two color buttons open ColorSelector and write the chosen
 * color into the settings.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Daltemex.Script.Dialogs;

namespace Daltemex.Script.Editor.Module
{
    public partial class ModuleOptions : UserControl, INotifyPropertyChanged
    {
        /// <summary>
        /// Readonly and refilled in place with Clear and Add, so the read-only wrapper and any
        /// bindings keep watching the same instance.
        /// </summary>
        private readonly ObservableCollection<FontFamily> _CurrentFontFamilies = new ObservableCollection<FontFamily>();
        /// <summary>
        /// CurrentFontSizes returns this same array instance, not a copy.
        /// </summary>
        private readonly double[] _CurrentFontSizes = new double[]
        {
            8.0, 9.0, 10.0, 12.0, 14.0, 16.0, 18.0, 20.0, 22.0, 24.0, 26.0, 28.0, 36.0, 48.0, 72.0
        };

        /// <summary>
        /// Created on the first read of CurrentFontFamilies and reused after that.
        /// </summary>
        private ReadOnlyObservableCollection<FontFamily> _CurrentFontFamiliesReadOnly;
        private ScriptEditorSettings _ScriptEditorSettings;
        private bool _IsReadyForEditing;

        #region Events

        public event PropertyChangedEventHandler PropertyChanged;
        private void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
        public event EventHandler IsReadyForEditingChanged;
        protected void OnIsReadyForEditingChanged()
        {
            if (IsReadyForEditingChanged != null)
            {
                IsReadyForEditingChanged(this, new EventArgs());
            }
        }
        public event EventHandler ScriptEditorSettingsChanged;
        protected void OnScriptEditorSettingsChanged()
        {
            if (ScriptEditorSettingsChanged != null)
            {
                ScriptEditorSettingsChanged(this, new EventArgs());
            }
        }
        #endregion

        #region Properties
        public ReadOnlyObservableCollection<FontFamily> CurrentFontFamilies
        {
            get
            {
                if (_CurrentFontFamiliesReadOnly == null)
                {
                    _CurrentFontFamiliesReadOnly = new ReadOnlyObservableCollection<FontFamily>(_CurrentFontFamilies);
                }
                return _CurrentFontFamiliesReadOnly;
            }
        }

        public double[] CurrentFontSizes
        {
            get { return _CurrentFontSizes; }
        }
        /// <summary>
        /// No equality check, so assigning the same object still raises PropertyChanged and then
        /// ScriptEditorSettingsChanged.
        /// </summary>
        public ScriptEditorSettings ScriptEditorSettings
        {
            get { return _ScriptEditorSettings; }
            set
            {
                _ScriptEditorSettings = value;
                OnPropertyChanged("ScriptEditorSettings");
                OnScriptEditorSettingsChanged();
            }
        }
        /// <summary>
        /// Like ScriptEditorSettings, every set raises both notifications, even when the value does
        /// not change.
        /// </summary>
        public bool IsReadyForEditing
        {
            get { return _IsReadyForEditing; }
            set
            {
                _IsReadyForEditing = value;
                OnPropertyChanged("IsReadyForEditing");
                OnIsReadyForEditingChanged();
            }
        }
        #endregion

        /// <summary>
        /// Starts empty, so if the text is invalid before any valid size was typed, it is cleared
        /// to an empty string on lost focus.
        /// </summary>
        private string _LastValidFontSize = string.Empty;
        public ModuleOptions()
        {
            // Must run first, because the later steps use _SyntaxEditor, which this creates.
            InitializeComponent();

            SetupSyntaxEditor();

            // Set after the sample editor is prepared, so the XAML bindings resolve against this
            // control's own properties.
            DataContext = this;

            SetupIsReadyForEditing();

            SetCurrentFontFamiliesToMonospace();

            IsVisibleChanged += ModuleOptions_IsVisibleChanged;
        }

        /// <summary>
        /// Reloads the sample text each time the control becomes visible, which discards any edits
        /// made in the sample editor.
        /// </summary>
        void ModuleOptions_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (IsVisible)
            {
                SetupSyntaxEditorText();
            }
        }

        #region Main Initialization
        private void SetupSyntaxEditor()
        {
            _SyntaxEditor.Document.Language = new QuaneniaSoftware.Windows.ProductSamples.SyntaxEditorSamples.QuickStart.AdornmentsSquigglesIntro.CustomSyntaxLanguage();

            SetupSyntaxEditorText();
        }

        private void SetupSyntaxEditorText()
        {
            _SyntaxEditor.Text = @"# This is a comment
import clr
clr.AddReference(""System"")
from System import DateTime
Application.GetDataPipeCell(""Sheet 1"", ""A1"").Value = str(DateTime.Now)";
        }

        /// <summary>
        /// Takes the current state first, then subscribes to the static event so that later changes
        /// to the data item update the flag.
        /// </summary>
        private void SetupIsReadyForEditing()
        {
            //set IsReadyForEditing for setting sample editor view's properties
            IsReadyForEditing = (ScriptEditorSettingsProcessor.ScriptEditorSettingsDataItem != null);

            //listen for new datatItem being set after initialization
            ScriptEditorSettingsProcessor.ScriptEditorSettingsDataItemChanged += ScriptEditorSettingsProcessor_ScriptEditorSettingsDataItemChanged;
        }

        void ScriptEditorSettingsProcessor_ScriptEditorSettingsDataItemChanged(object sender, System.EventArgs e)
        {
            IsReadyForEditing = (ScriptEditorSettingsProcessor.ScriptEditorSettingsDataItem != null);
        }

        #endregion

        /// <summary>
        /// Replaces the list contents with every installed font family.
        /// </summary>
        private void SetCurrentFontFamiliesToAll()
        {
            var fonts = from ff in Fonts.SystemFontFamilies
                        select ff;

            _CurrentFontFamilies.Clear();

            foreach (var font in fonts)
                _CurrentFontFamilies.Add(font);
        }

        /// <summary>
        /// Keeps only installed families whose Source exactly matches one of these names, in
        /// SystemFontFamilies order. For example, a machine with only Consolas and Courier New gets
        /// those two, and a machine with none gets an empty list.
        /// </summary>
        private void SetCurrentFontFamiliesToMonospace()
        {
            //Only a subset of these fonts may be present, but this is by design
            string[] KnownMonospaceFonts = new string[] { "Courier New", "Courier", "Consolas", "Lucida Console", "Monaco" };
            
            var fonts = from ff in Fonts.SystemFontFamilies
                        where KnownMonospaceFonts.Contains(ff.Source)
                        select ff;

            _CurrentFontFamilies.Clear();

            foreach (var font in fonts)
                _CurrentFontFamilies.Add(font);
        }

        //validate the entered text or selected value if it looks like a non-negative number, else restore the last valid value
        private void _FontSizeComboBox_LostFocus(object sender, RoutedEventArgs e)
        {
            var regex = new System.Text.RegularExpressions.Regex(NumericValidationRule.NumericPattern);

            // For example, "12.5" stays, while "-3", "12." or "abc" is replaced by the last text
            // that matched.
            if (!regex.IsMatch(_FontSizeComboBox.Text))
                _FontSizeComboBox.Text = _LastValidFontSize;
        }
        private void _FontSizeComboBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            var regex = new System.Text.RegularExpressions.Regex(NumericValidationRule.NumericPattern);

            // Records the text only when it matches. Typing "1" and then "1." leaves "1" as the
            // last valid value.
            if (regex.IsMatch(_FontSizeComboBox.Text))
                _LastValidFontSize = _FontSizeComboBox.Text;
        }

        /// <summary>
        /// Reads ScriptEditorSettings directly, so it must be set before the click. The color
        /// changes only when SelectColor returns true.
        /// </summary>
        private void _LineNumbersBackgroundButton_Click(object sender, RoutedEventArgs e)
        {
            var oldColor = ScriptEditorSettings.LineNumbersBackground;
            Color newColor;

            var parentWindow = GetParentWindow(this);

            bool changed = ColorSelector.SelectColor(oldColor, parentWindow, out newColor);

            if (changed)
                ScriptEditorSettings.LineNumbersBackground = newColor;
        }

        /// <summary>
        /// Same flow as the background button, applied to LineNumbersForeground.
        /// </summary>
        private void _LineNumbersForegroundButton_Click(object sender, RoutedEventArgs e)
        {
            var oldColor = ScriptEditorSettings.LineNumbersForeground;
            Color newColor;

            var parentWindow = GetParentWindow(this);

            bool changed = ColorSelector.SelectColor(oldColor, parentWindow, out newColor);

            if (changed)
                ScriptEditorSettings.LineNumbersForeground = newColor;
        }

        /// <summary>
        /// Climbs the visual tree recursively through VisualTreeHelper.GetParent until it finds a
        /// Window. Returns null if it reaches the root without one.
        /// </summary>
        private Window GetParentWindow(System.Windows.DependencyObject obj)
        {
            System.Windows.DependencyObject parent;

            parent = System.Windows.Media.VisualTreeHelper.GetParent(obj);

            if (parent == null)
                return null;

            if (parent is Window)
                return parent as Window;

            return GetParentWindow(parent);
        }
    }
}
