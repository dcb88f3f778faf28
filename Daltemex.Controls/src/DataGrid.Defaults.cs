using System.Collections;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace Daltemex.Controls
{
    public partial class DataGrid
    {
        #region Internal Variables and Properties
        private static readonly GridLength _DefaultRowHeight;

        private static readonly GridLength _DefaultColumnWidth;
        #endregion

        #region DataGrid.DefinitionsSource
        private DefinitionCollection<ColumnDefinition> _ColumnDefinitions;
        private DefinitionCollection<RowDefinition> _RowDefinitions;

        /// <summary>
        /// Gets the ordered collection of ColumnDefinition objects that defines column-specific properties that apply to table cells that are located within the DataGrid instance.
        /// </summary>
        /// <returns>
        /// The ordered collection of ColumnDefinition objects that defines column-specific properties that apply to elements within the DataGrid. The default value is an empty collection.
        /// </returns>
        public IList<ColumnDefinition> ColumnDefinitions { get { return _ColumnDefinitions; } }

        /// <summary>
        /// Gets the ordered collection of RowDefinition objects that defines row-specific properties that apply to table cells that are located within the DataGrid.
        /// </summary>
        /// <returns>
        /// The ordered collection of RowDefinition objects that defines row-specific properties that apply to elements within the DataGrid. The default value is an empty collection.
        /// </returns>
        public IList<RowDefinition> RowDefinitions { get { return _RowDefinitions; } }
        #endregion

        #region Style
        private static Style _DataGridStyle = new Style(typeof(DataGrid));

        static DataGrid()
        {
            // Sizes given to auto-created rows and columns; the clamps are set where they are
            // added.
            _DefaultRowHeight = new GridLength(20, GridUnitType.Pixel);
            _DefaultColumnWidth = new GridLength(100, GridUnitType.Pixel);

            // Create the ItemsPanelTemplate.
            ItemsPanelTemplate panelTemplate = new ItemsPanelTemplate();
            FrameworkElementFactory gridElementFactory = new FrameworkElementFactory(typeof(Grid));
            // IsItemsHost makes this Grid the panel that holds generated containers, which makes
            // Grid.Row and Grid.Column on them take effect.
            gridElementFactory.SetValue(Grid.IsItemsHostProperty, true);
            gridElementFactory.SetValue(FrameworkElement.HorizontalAlignmentProperty, HorizontalAlignment.Stretch);
            gridElementFactory.SetValue(FrameworkElement.VerticalAlignmentProperty, VerticalAlignment.Stretch);
            // Loaded is the first point where the panel instance exists, so it is handed to its
            // DataGrid there.
            gridElementFactory.AddHandler(FrameworkElement.LoadedEvent, new RoutedEventHandler(GridLoaded));
            panelTemplate.VisualTree = gridElementFactory;

            // Set the ItemsPanel property.
            _DataGridStyle.Setters.Add(new Setter(ItemsControl.ItemsPanelProperty, panelTemplate));

            ControlTemplate dataGridTemplate = new ControlTemplate(typeof(DataGrid));
            FrameworkElementFactory scrollViewer = new FrameworkElementFactory(typeof(ScrollViewer));
            scrollViewer.SetValue(Control.HorizontalContentAlignmentProperty, HorizontalAlignment.Stretch);
            scrollViewer.SetValue(Control.VerticalContentAlignmentProperty, VerticalAlignment.Stretch);
            scrollViewer.SetValue(ScrollViewer.HorizontalScrollBarVisibilityProperty, ScrollBarVisibility.Visible);
            scrollViewer.SetValue(ScrollViewer.VerticalScrollBarVisibilityProperty, ScrollBarVisibility.Visible);

            // This Grid wraps the ItemsPresenter so grid lines share the items' scrolled area; its
            // Loaded event hands it to the DataGrid as the lines host.
            FrameworkElementFactory gridLinesLoader = new FrameworkElementFactory(typeof(Grid));

            FrameworkElementFactory itemsPresenter = new FrameworkElementFactory(typeof(ItemsPresenter));
            gridLinesLoader.AppendChild(itemsPresenter);
            gridLinesLoader.AddHandler(FrameworkElement.LoadedEvent, new RoutedEventHandler(GridLinesGridLoaded));
            scrollViewer.AppendChild(gridLinesLoader);
            dataGridTemplate.VisualTree = scrollViewer;

            // Set the Template property.
            _DataGridStyle.Setters.Add(new Setter(Control.TemplateProperty, dataGridTemplate));
        }
        #endregion
    }
}
