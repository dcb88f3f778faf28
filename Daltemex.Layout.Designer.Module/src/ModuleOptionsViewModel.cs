/*
 * Holds the layout designer's module options as WPF dependency properties for a view to bind to,
 * plus two commands that let the user pick the grid and guide brushes through Dialogs. Change
 * callbacks keep derived properties in step. Width and Height set MaxGridLineSpacing to half the
 * smaller dimension, and ShowGrid and GridLineSpacing together set EnableShowSubdivisions. The
 * callbacks run only on change, so derived values keep their own registered defaults until a
 * source property changes. Dialogs must be assigned before either command executes.
 */
using Daltemex.Controls.Commands;
using System;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;

namespace Daltemex.Presentation.Design
{
    public sealed class ModuleOptionsViewModel : DependencyObject
    {
        public ModuleOptionsViewModel()
        {
            // Both commands take a parameter they ignore, and they share the same CanExecute,
            // which returns true.
            _SelectColorCommand = new DelegateCommand<object>(p => ExecuteSelectColorCommand(), p => CanExecuteSelectColorCommand());
            _SelectGuideColorCommand = new DelegateCommand<object>(p => ExecuteSelectGuideColorCommand(), p => CanExecuteSelectColorCommand());
        }

        private void ExecuteSelectColorCommand()
        {
            Brush brsh;
            // The current brush is passed as the starting choice. The property changes only when
            // SelectBrush returns true, so a cancelled dialog leaves it as it was.
            if (Dialogs.SelectBrush(GridColorBrush, out brsh))
            {
                GridColorBrush = brsh;
            }
        }

        private void ExecuteSelectGuideColorCommand()
        {
            Brush brsh;
            if (Dialogs.SelectBrush(GuideColorBrush, out brsh))
            {
                GuideColorBrush = brsh;
            }
        }

        /// <summary>
        /// Always allows execution, so neither command ever disables itself.
        /// </summary>
        private bool CanExecuteSelectColorCommand()
        {
            return true;
        }


        /// <summary>
        /// A plain property, not a dependency property, so setting it raises no change
        /// notification. Both color commands dereference it.
        /// </summary>
        public ILayoutDialogManager Dialogs { get; set; }


        public ZoneSortOrder SortOrder
        {
            get { return (ZoneSortOrder)GetValue(SortOrderProperty); }
            set { SetValue(SortOrderProperty, value); }
        }

        public static readonly DependencyProperty SortOrderProperty =
            DependencyProperty.Register("SortOrder",
                typeof(ZoneSortOrder),
                typeof(ModuleOptionsViewModel),
                new UIPropertyMetadata(ZoneSortOrder.ZoneName));

        public ListSortDirection SortDirection
        {
            get { return (ListSortDirection)GetValue(SortDirectionProperty); }
            set { SetValue(SortDirectionProperty, value); }
        }

        public static readonly DependencyProperty SortDirectionProperty =
            DependencyProperty.Register("SortDirection",
                typeof(ListSortDirection),
                typeof(ModuleOptionsViewModel),
                new UIPropertyMetadata(ListSortDirection.Ascending));

        public int Width
        {
            get { return (int)GetValue(WidthProperty); }
            set { SetValue(WidthProperty, value); }
        }

        /// <summary>
        /// Default 1360. Any change recomputes MaxGridLineSpacing through WidthPropertyChanged.
        /// </summary>
        public static readonly DependencyProperty WidthProperty =
            DependencyProperty.Register("Width",
                typeof(int),
                typeof(ModuleOptionsViewModel),
                new UIPropertyMetadata(1360, new PropertyChangedCallback(WidthPropertyChanged)));

        /// <summary>
        /// Example: width 1000 with height 768 gives Math.Min 768, so MaxGridLineSpacing becomes
        /// 384.
        /// </summary>
        private static void WidthPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var moduleOptions = d as ModuleOptionsViewModel;
            int width = (int)e.NewValue;
            if (moduleOptions != null)
            {
                int height = moduleOptions.Height;
                // Integer division rounds down. For example, width 1001 and height 1001 give 500.
                moduleOptions.MaxGridLineSpacing = Math.Min(width, height) / 2;
            }
        }

        public int Height
        {
            get { return (int)GetValue(HeightProperty); }
            set { SetValue(HeightProperty, value); }
        }

        /// <summary>
        /// Default 768. Any change recomputes MaxGridLineSpacing through HeightPropertyChanged.
        /// </summary>
        public static readonly DependencyProperty HeightProperty =
            DependencyProperty.Register("Height",
                typeof(int),
                typeof(ModuleOptionsViewModel),
                new UIPropertyMetadata(768, new PropertyChangedCallback(HeightPropertyChanged)));

        /// <summary>
        /// Mirrors WidthPropertyChanged, using the new height and the current Width.
        /// </summary>
        private static void HeightPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var moduleOptions = d as ModuleOptionsViewModel;
            int height = (int)e.NewValue;
            if (moduleOptions != null)
            {
                int width = moduleOptions.Width;
                moduleOptions.MaxGridLineSpacing = Math.Min(width, height) / 2;
            }
        }

        public int MaxGridLineSpacing
        {
            get { return (int)GetValue(MaxGridLineSpacingProperty); }
            set { SetValue(MaxGridLineSpacingProperty, value); }
        }

        /// <summary>
        /// Default 1000, not the 384 that the default 1360 by 768 size would give, until Width or
        /// Height first changes.
        /// </summary>
        public static readonly DependencyProperty MaxGridLineSpacingProperty =
            DependencyProperty.Register("MaxGridLineSpacing",
                typeof(int),
                typeof(ModuleOptionsViewModel),
                new UIPropertyMetadata(1000));

        public MediaSetDuration MediaSetDuration
        {
            get { return (MediaSetDuration)GetValue(MediaSetDurationProperty); }
            set { SetValue(MediaSetDurationProperty, value); }
        }

        public static readonly DependencyProperty MediaSetDurationProperty =
            DependencyProperty.Register("MediaSetDuration", typeof(MediaSetDuration), typeof(ModuleOptionsViewModel), new UIPropertyMetadata(MediaSetDuration.Prompt));

        public bool EnableAutoSave
        {
            get { return (bool)GetValue(EnableAutoSaveProperty); }
            set { SetValue(EnableAutoSaveProperty, value); }
        }

        public static readonly DependencyProperty EnableAutoSaveProperty =
            DependencyProperty.Register("EnableAutoSave", typeof(bool), typeof(ModuleOptionsViewModel), new UIPropertyMetadata(true));

        public int AutoSaveInterval
        {
            get { return (int)GetValue(AutoSaveIntervalProperty); }
            set { SetValue(AutoSaveIntervalProperty, value); }
        }

        public static readonly DependencyProperty AutoSaveIntervalProperty =
            DependencyProperty.Register("AutoSaveInterval", typeof(int), typeof(ModuleOptionsViewModel), new UIPropertyMetadata(10));

        public bool AutoRefreshTimelineList
        {
            get { return (bool)GetValue(AutoRefreshTimelineListProperty); }
            set { SetValue(AutoRefreshTimelineListProperty, value); }
        }

        public static readonly DependencyProperty AutoRefreshTimelineListProperty =
            DependencyProperty.Register("AutoRefreshTimelineList", typeof(bool), typeof(ModuleOptionsViewModel), new UIPropertyMetadata(false));

        public bool ShowGrid
        {
            get { return (bool)GetValue(ShowGridProperty); }
            set { SetValue(ShowGridProperty, value); }
        }

        public static readonly DependencyProperty ShowGridProperty =
            DependencyProperty.Register("ShowGrid", typeof(bool), typeof(ModuleOptionsViewModel), new UIPropertyMetadata(false, ShowGridProperyChanged));

        /// <summary>
        /// Reads ShowGrid from the object, which already holds the new value when this callback
        /// runs. Subdivisions can be enabled only while the grid is shown and the spacing is at
        /// least 50.
        /// </summary>
        private static void ShowGridProperyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var moduleOptions = d as ModuleOptionsViewModel;
            if (moduleOptions != null)
            {
                moduleOptions.EnableShowSubdivisions = moduleOptions.ShowGrid && moduleOptions.GridLineSpacing >= 50;
            }
        }

        public Brush GridColorBrush
        {
            get { return (Brush)GetValue(GridColorProperty); }
            set { SetValue(GridColorProperty, value); }
        }

        /// <summary>
        /// Registered under the name "GridColorBrush", which is what bindings use, while the field
        /// is named GridColorProperty.
        /// </summary>
        public static readonly DependencyProperty GridColorProperty =
            DependencyProperty.Register("GridColorBrush", typeof(Brush), typeof(ModuleOptionsViewModel), new UIPropertyMetadata(Brushes.Transparent));

        public int GridLineSpacing
        {
            get { return (int)GetValue(GridLineSpacingProperty); }
            set { SetValue(GridLineSpacingProperty, value); }
        }

        public static readonly DependencyProperty GridLineSpacingProperty =
            DependencyProperty.Register("GridLineSpacing", typeof(int), typeof(ModuleOptionsViewModel), new UIPropertyMetadata(100, GridLineSpacingPropertyChanged));

        /// <summary>
        /// Example: with the grid shown, a spacing of 40 disables subdivisions, and a spacing of 50
        /// enables them.
        /// </summary>
        private static void GridLineSpacingPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var moduleOptions = d as ModuleOptionsViewModel;
            int gridLineSpacing = (int)e.NewValue;
            if (moduleOptions != null)
            {
                moduleOptions.EnableShowSubdivisions = gridLineSpacing >= 50 && moduleOptions.ShowGrid;
            }
        }
        

        public bool ShowSubdivisions
        {
            get { return (bool)GetValue(ShowSubdivisionsProperty); }
            set { SetValue(ShowSubdivisionsProperty, value); }
        }

        public static readonly DependencyProperty ShowSubdivisionsProperty =
            DependencyProperty.Register("ShowSubdivisions", typeof(bool), typeof(ModuleOptionsViewModel), new UIPropertyMetadata(false));

        /// <summary>
        /// Set only by the ShowGrid and GridLineSpacing callbacks. It does not change
        /// ShowSubdivisions itself.
        /// </summary>
        public bool EnableShowSubdivisions
        {
            get { return (bool)GetValue(EnableShowSubdivisionsProperty); }
            set { SetValue(EnableShowSubdivisionsProperty, value); }
        }

        public static readonly DependencyProperty EnableShowSubdivisionsProperty =
            DependencyProperty.Register("EnableShowSubdivisions", typeof(bool), typeof(ModuleOptionsViewModel), new UIPropertyMetadata(false));

        public bool EnableSnapToGrid
        {
            get { return (bool)GetValue(EnableSnapToGridProperty); }
            set { SetValue(EnableSnapToGridProperty, value); }
        }

        public static readonly DependencyProperty EnableSnapToGridProperty =
            DependencyProperty.Register("EnableSnapToGrid", typeof(bool), typeof(ModuleOptionsViewModel), new UIPropertyMetadata(false));

        public bool ShowRulers
        {
            get { return (bool)GetValue(ShowRulersProperty); }
            set { SetValue(ShowRulersProperty, value); }
        }

        public static readonly DependencyProperty ShowRulersProperty =
            DependencyProperty.Register("ShowRulers", typeof(bool), typeof(ModuleOptionsViewModel), new UIPropertyMetadata(false));

        public Brush GuideColorBrush
        {
            get { return (Brush)GetValue(GuideColorProperty); }
            set { SetValue(GuideColorProperty, value); }
        }

        public static readonly DependencyProperty GuideColorProperty =
            DependencyProperty.Register("GuideColorBrush", typeof(Brush), typeof(ModuleOptionsViewModel), new UIPropertyMetadata(Brushes.Transparent));




        /// <summary>
        /// Opens the brush picker for GridColorBrush.
        /// </summary>
        public ICommand SelectColorCommand
        {
            get { return _SelectColorCommand; }
        }

        private DelegateCommand<object> _SelectColorCommand;

        /// <summary>
        /// Opens the brush picker for GuideColorBrush.
        /// </summary>
        public ICommand SelectGuideColorCommand
        {
            get { return _SelectGuideColorCommand; }
        }

        private DelegateCommand<object> _SelectGuideColorCommand;
    }
}
