/*
 * View model for the Left and Top position properties of web zones, with one pair for WebZone and
 * one for WebZoneModern, that switches which pair is visible from the current selection. The
 * constructor looks the four PropertyWrappers up in the given property manager and lowers the
 * minimum of each one it finds to -10000. It then builds the two commands that switch a wrapper
 * between a custom and a database-bound value, and binds itself to the view. The owner must call
 * SelectionChanged when the selection changes; it updates only the two visibility flags, and each
 * flag raises PropertyChanged only when its value actually changes.
 */
using Daltemex.Controls.Commands;
using Daltemex.Presentation;
using Daltemex.Presentation.Controls;
using Daltemex.Presentation.Zones;
using System;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Input;

namespace Daltemex.Presentation.Design.Views.Ribbon.WebViews
{
    public sealed class BrowserPositionViewModel : IBrowserPositionViewModel, INotifyPropertyChanged
    {
        #region Fields

        private IZonePropertyManager _propertyManager;
        private DelegateCommand<PropertyWrapper> _StaticCommand;
        private DelegateCommand<PropertyWrapper> _DataBoundCommand;
        /// <summary>
        /// These four wrappers belong to this instance and are filled from the property manager
        /// it is given.
        /// </summary>
        private PropertyWrapper _ieBrowserLeft;
        private PropertyWrapper _ieBrowserTop;
        private PropertyWrapper _wzmBrowserLeft;
        private PropertyWrapper _wzmBrowserTop;

        #endregion //Fields

        #region Events

        /// <summary>
        /// Backing delegate for PropertyChanged; the explicit add and remove accessors route
        /// subscriptions here so OnPropertyChanged can raise it.
        /// </summary>
        private event PropertyChangedEventHandler _propertyChanged;

        #endregion //Events

        #region Properties

        public event PropertyChangedEventHandler PropertyChanged
        {
            add { this._propertyChanged += value; }
            remove { this._propertyChanged -= value; }
        }

        /// <summary>
        /// Gets the associated shorten web zone view.
        /// </summary>
        public IBrowserPositionView View { get; private set; }

        /// <summary>
        /// TopProperty and LeftProperty hold the WebZone wrappers, and Top1Property and
        /// Left1Property hold the WebZoneModern ones. Any of them is null when the manager had no
        /// matching wrapper.
        /// </summary>
        public PropertyWrapper TopProperty { get; private set; }
        public PropertyWrapper LeftProperty { get; private set; }
        public PropertyWrapper Top1Property { get; private set; }
        public PropertyWrapper Left1Property { get; private set; }

        public ICommand ChangePropertyTypeStatic
        {
            get { return _StaticCommand; }
        }

        public ICommand ChangePropertyTypeDataBound
        {
            get { return _DataBoundCommand; }
        }

        private bool _iEBrowserPositionVisibility;
        public bool IEBrowserPositionVisibility
        {
            get
            {
                return _iEBrowserPositionVisibility;
            }
            set
            {
                // Raising only on an actual change avoids repeated notifications when
                // SelectionChanged sets the same value again.
                if (value != _iEBrowserPositionVisibility)
                {
                    _iEBrowserPositionVisibility = value;
                    OnPropertyChanged("IEBrowserPositionVisibility");
                }
            }
        }

        private bool _modernBrowserPositionVisibility;
        public bool ModernBrowserPositionVisibility
        {
            get
            {
                return _modernBrowserPositionVisibility;
            }
            set
            {
                if (value != _modernBrowserPositionVisibility)
                {
                    _modernBrowserPositionVisibility = value;
                    OnPropertyChanged("ModernBrowserPositionVisibility");
                }
            }
        }

        #endregion //Properties

        #region Public

        public void SelectionChanged()
        {
            // Counts the selected zones per web zone kind and ignores every other zone type. For
            // example, two WebZones and one WebZoneModern selected give two groups with counts 2
            // and 1.
            var selectionCountPerZoneKind = _propertyManager.SelectedItems.OfType<BaseZone>()
                                       .Where(z => z.ZoneType == ZoneType.WebZone || z.ZoneType == ZoneType.WebZoneModern)
                                       .GroupBy(z => z.ZoneType)
                                       .Select(g => new { WebZoneKind = g.Key, Count = g.Count() }).ToArray();

            // With no web zone selected, or with both kinds mixed, the visibility flags keep their
            // previous values.
            if (selectionCountPerZoneKind.Length == 0 || selectionCountPerZoneKind.Length > 1) return;

            // Exactly one kind is selected here. WebZone shows the IE pair and hides the modern
            // pair, and WebZoneModern does the reverse; the zone count itself is not used.
            if (selectionCountPerZoneKind.Length == 1)
            {
                bool isInternetExplorerZone = selectionCountPerZoneKind[0].WebZoneKind == ZoneType.WebZone;
                IEBrowserPositionVisibility = isInternetExplorerZone;
                ModernBrowserPositionVisibility = !IEBrowserPositionVisibility;
            }
        }

        #endregion //Public

        #region Constructors

        public BrowserPositionViewModel(IBrowserPositionView view, IZonePropertyManager propertyManager)
        {
            _propertyManager = propertyManager;
            // Must run before the wrappers are assigned below. Otherwise the wrapper fields are
            // still null.
            SetupPropertyWrappers(propertyManager);

            _StaticCommand = new DelegateCommand<PropertyWrapper>(this.ExecuteStatic);
            _DataBoundCommand = new DelegateCommand<PropertyWrapper>(this.ExecuteDataBound);

            // The -10000 minimum allows positions well below zero. A wrapper the manager lacks is
            // skipped rather than dereferenced.
            this.TopProperty = _ieBrowserTop;
            if (this.TopProperty != null)
                this.TopProperty.MinimumValue = -10000;

            this.LeftProperty = _ieBrowserLeft;
            if (this.LeftProperty != null)
                this.LeftProperty.MinimumValue = -10000;

            this.Top1Property = _wzmBrowserTop;
            if (this.Top1Property != null)
                this.Top1Property.MinimumValue = -10000;

            this.Left1Property = _wzmBrowserLeft;
            if (this.Left1Property != null)
                this.Left1Property.MinimumValue = -10000;

            // Assigning the model last means the view receives this instance only after the
            // wrappers and commands are set.
            this.View = view;
            view.Model = this;
        }

        /// <summary>
        /// Backs ChangePropertyTypeStatic by asking the wrapper passed as the command parameter to
        /// switch to a Custom value; a null parameter does nothing.
        /// </summary>
        private void ExecuteStatic(PropertyWrapper wrapper)
        {
            if (wrapper != null)
                wrapper.TryChangeProperty(PropertyType.Custom);
        }
        /// <summary>
        /// Backs ChangePropertyTypeDataBound and works like ExecuteStatic, but requests a Database
        /// value instead.
        /// </summary>
        private void ExecuteDataBound(PropertyWrapper wrapper)
        {
            if (wrapper != null)
                wrapper.TryChangeProperty(PropertyType.Database);
        }

        #endregion //Constructors

        #region Private

        private void OnPropertyChanged(string propertyName)
        {
            if (_propertyChanged != null)
            {
                _propertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        /// <summary>
        /// The null checks keep any wrapper already found. On a new instance all four fields start
        /// null, so each one is looked up once.
        /// </summary>
        private void SetupPropertyWrappers(IZonePropertyManager propertyManager)
        {
            // Each wrapper is looked up in the given manager; one it does not hold stays null.
            if (_ieBrowserLeft == null)
                _ieBrowserLeft = propertyManager.PropertyWrappers.FirstOrDefault(pw => pw.Property == WebZone.BrowserLeftProperty);
            if (_ieBrowserTop == null)
                _ieBrowserTop = propertyManager.PropertyWrappers.FirstOrDefault(pw => pw.Property == WebZone.BrowserTopProperty);

            if (_wzmBrowserLeft == null)
                _wzmBrowserLeft = propertyManager.PropertyWrappers.FirstOrDefault(pw => pw.Property == WebZoneModern.BrowserLeftProperty);
            if (_wzmBrowserTop == null)
                _wzmBrowserTop = propertyManager.PropertyWrappers.FirstOrDefault(pw => pw.Property == WebZoneModern.BrowserTopProperty);
        }

        #endregion //Private
    }
}
