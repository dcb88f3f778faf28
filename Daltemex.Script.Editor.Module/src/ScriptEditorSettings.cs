/*
 * Holds the editor's display settings (font family, size, weight and style, plus line-number
 * visibility and colours), with one shared Instance that carries the live values. Every setter
 * stores the value and then raises PropertyChanged and a matching per-property event, even when
 * the new value equals the old one. CopyTo assigns all seven properties through their setters, so
 * copying into Instance notifies its listeners. Clone uses CopyTo to build a detached copy for
 * editing.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using Daltemex.Script.Editor.Module;
using System.Windows.Media;
using FontFamily = System.Windows.Media.FontFamily;

namespace Daltemex.Script.Editor.Module {

    #region Class
    public class ScriptEditorSettings : INotifyPropertyChanged, ICloneable {
        #region Event Handlers
        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// The name is passed as a string and must match the property name exactly for WPF bindings
        /// on that property to refresh.
        /// </summary>
        private void OnPropertyChanged(string propertyName) {
            if (this.PropertyChanged != null) {
                this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }


        public event EventHandler FontFamilyChanged;
        protected void OnFontFamilyChanged() {
            if (FontFamilyChanged != null)
                FontFamilyChanged(this, new EventArgs());
        }


        public event EventHandler FontSizeChanged;
        protected void OnFontSizeChanged() {
            if (FontSizeChanged != null)
                FontSizeChanged(this, new EventArgs());
        }


        public event EventHandler FontWeightChanged;
        protected void OnFontWeightChanged() {
            if (FontWeightChanged != null)
                FontWeightChanged(this, new EventArgs());
        }


        public event EventHandler FontStyleChanged;
        protected void OnFontStyleChanged() {
            if (FontStyleChanged != null)
                FontStyleChanged(this, new EventArgs());
        }


        public event EventHandler ShowLineNumbersChanged;
        protected void OnShowLineNumbersChanged() {
            if (ShowLineNumbersChanged != null)
                ShowLineNumbersChanged(this, new EventArgs());
        }


        public event EventHandler LineNumbersBackgroundChanged;
        protected void OnLineNumbersBackgroundChanged() {
            if (LineNumbersBackgroundChanged != null)
                LineNumbersBackgroundChanged(this, new EventArgs());
        }


        public event EventHandler LineNumbersForegroundChanged;
        protected void OnLineNumbersForegroundChanged() {
            if (LineNumbersForegroundChanged != null)
                LineNumbersForegroundChanged(this, new EventArgs());
        }


        #endregion//Event Handlers

        #region Properties
        /// <summary>
        /// Created when the type is first used and never replaced. Edits are made on a Clone and
        /// returned through CopyTo, so subscribers already attached to this object stay attached.
        /// </summary>
        private static readonly ScriptEditorSettings _Instance = new ScriptEditorSettings();
        public static ScriptEditorSettings Instance { get { return _Instance; } }

        /// <summary>
        /// Picks the first installed font whose Source is exactly "Courier New"; if no such font is
        /// installed, the default is null.
        /// </summary>
        private FontFamily _FontFamily = Fonts.SystemFontFamilies.FirstOrDefault(item => item.Source == "Courier New");
        public FontFamily FontFamily {
            get { return this._FontFamily; }
            set {
                this._FontFamily = value; OnPropertyChanged("FontFamily");
                OnFontFamilyChanged();
            }
        }

        private double _FontSize = 12.0;
        public double FontSize {
            get { return this._FontSize; }
            set {
                this._FontSize = value; OnPropertyChanged("FontSize");
                OnFontSizeChanged();
            }
        }

        private FontWeight _FontWeight = FontWeights.Normal;
        public FontWeight FontWeight {
            get { return this._FontWeight; }
            set {
                this._FontWeight = value; OnPropertyChanged("FontWeight");
                OnFontWeightChanged();
            }
        }

        private FontStyle _FontStyle = FontStyles.Normal;
        public FontStyle FontStyle {
            get { return this._FontStyle; }
            set {
                this._FontStyle = value; OnPropertyChanged("FontStyle");
                OnFontStyleChanged();
            }
        }

        private bool _ShowLineNumbers = true;
        public bool ShowLineNumbers {
            get { return this._ShowLineNumbers; }
            set {
                this._ShowLineNumbers = value; OnPropertyChanged("ShowLineNumbers");
                OnShowLineNumbersChanged();
            }
        }

        private Color _LineNumbersBackground = Colors.WhiteSmoke;
        public Color LineNumbersBackground {
            get { return this._LineNumbersBackground; }
            set {
                this._LineNumbersBackground = value; OnPropertyChanged("LineNumbersBackground");
                OnLineNumbersBackgroundChanged();
            }
        }

        private Color _LineNumbersForeground = Colors.Teal;
        public Color LineNumbersForeground {
            get { return this._LineNumbersForeground; }
            set {
                this._LineNumbersForeground = value; OnPropertyChanged("LineNumbersForeground");
                OnLineNumbersForegroundChanged();
            }
        }
        #endregion//Properties
        #region Public methods
        /// <summary>
        /// Copies through the setters, so the destination raises two events per property, fourteen
        /// in all, even for equal values. FontFamily is copied as a reference to the same object;
        /// the colours, weight, style, size and flag are copied by value.
        /// </summary>
        public static void CopyTo(ScriptEditorSettings source, ScriptEditorSettings destination) {
            destination.FontFamily = source.FontFamily;
            destination.FontSize = source.FontSize;
            destination.FontStyle = source.FontStyle;
            destination.FontWeight = source.FontWeight;
            destination.LineNumbersBackground = source.LineNumbersBackground;
            destination.LineNumbersForeground = source.LineNumbersForeground;
            destination.ShowLineNumbers = source.ShowLineNumbers;
        }
        public void CopyTo(ScriptEditorSettings destination) {
            ScriptEditorSettings.CopyTo(this, destination);
        }

        /// <summary>
        /// The new object starts with no event subscribers and only the seven property values
        /// carried over, so it can be edited without notifying listeners of Instance.
        /// </summary>
        public object Clone() {
            var clone = new ScriptEditorSettings();

            this.CopyTo(clone);

            return clone;
        }
        #endregion//Public methods
    }
    #endregion
}
