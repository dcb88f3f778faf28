using Daltemex.Common;
using Daltemex.Controls;
using Daltemex.Controls.Converters;
using Daltemex.Controls.Localization;
using Daltemex.Controls.StandardGrid;
using Daltemex.Data;
using Daltemex.PlayerView.Common;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

namespace Daltemex.SystemManager {
   /// <summary>
   /// Manages the columns of the standard grid in the system view
   /// </summary>
   public sealed class SystemViewColumnController : IColumnController {
      #region Instance Variables
      /// <summary>
      /// Type converter for the application type image
      /// </summary>
      private readonly KnownAppTypeToImageSourceConverter _appTypeToImageConverter;
      /// <summary>
      /// Type Converter for the app type column
      /// </summary>
      private readonly ApplicationTypeConverter _appTypeToStringConverter;
      /// <summary>
      /// Local Data Connected Status converter (true/false)
      /// </summary>
      private readonly LocalDataConnectionConverter _connectedConverter;
      /// <summary>
      /// Converter to enable properly displaying the local data column order
      /// </summary>
      private readonly PlayerLocalDataConverter _localDataConverter;
      /// <summary>
      /// List of enabled metadata columns
      /// </summary>
      private readonly List<LocalizedItem> _metadataColumns;
      /// <summary>
      /// Player Column Converter
      /// </summary>
      private readonly MoxieColumnValueConverter _playerColumnValueConverter;
      /// <summary>
      /// Column Converter 
      /// </summary>
      private readonly ColumnValueConverter _columnValueConverter;
      /// <summary>
      /// Used to cache the sorting info without having to wait for a grid refresh
      /// </summary>
      private readonly Dictionary<object, ListSortDirection?> _sortDescriptions;
      /// <summary>
      /// Style for tooltips
      /// </summary>
      private Style _toolTipStyle;
      /// <summary>
      /// Converter for True/False rendering on the client console
      /// </summary>
      private readonly BooleanToStringConverter _trueFalseColumnValueConverter;

      /// <summary>
      /// Returns the properties of the applications managing system to be used as columns in the grid.
      /// </summary>
      public List<string> DefinedPropertyColumns { get; private set; }

      /// <summary>
      /// Returns only the metadata display columns that are enabled
      /// </summary>
      public LocalizedItem[] EnabledMetadataColumns {
         get {
            return _metadataColumns.ToArray();
         }
      }

      /// <summary>
      /// Returns only the display columns that are enabled
      /// </summary>
      public List<string> EnabledPropertyColumns { get; private set; }

      /// <summary>
      /// Reference to the grid control
      /// </summary>
      public StandardGridControl Grid { get; private set; }

      #endregion
      #region Constructor

      /// <summary>
      /// Initializes a new instance of the SystemViewColumnController.
      /// </summary>
      /// <param name="gridControl"></param>
      /// <param name="localServer"></param>
      public SystemViewColumnController( StandardGridControl gridControl, LocalBackboneServer localServer ) {
         Grid = gridControl;
         EnabledPropertyColumns = new List<string>();
         DefinedPropertyColumns = new List<string>();
         _metadataColumns = new List<LocalizedItem>();
         _playerColumnValueConverter = new MoxieColumnValueConverter();
         _columnValueConverter = new ColumnValueConverter();
         _connectedConverter = new LocalDataConnectionConverter();
         _localDataConverter = new PlayerLocalDataConverter();
         _appTypeToImageConverter = new KnownAppTypeToImageSourceConverter();
         _appTypeToStringConverter = new ApplicationTypeConverter();
         _sortDescriptions = new Dictionary<object, ListSortDirection?>();
         _trueFalseColumnValueConverter = new BooleanToStringConverter();

         LoadToolTipStyleResource();
      }

      #endregion

      #region Public Methods

      /// <summary>
      /// Useful when needing to clear the grid of all non-required display columns.
      /// </summary>
      public void DisableAllColumns() {
         List<DataGridColumn> nonDefinedColumns = new List<DataGridColumn>();

         foreach ( DataGridColumn column in Grid.Columns ) {
            // Columns whose header is a LocalizedItem are kept but collapsed. All other columns
            // are taken off the grid.
            if ( !( column.Header is LocalizedItem ) )
               nonDefinedColumns.Add( column );

            column.Visibility = Visibility.Collapsed;
         }

         // Removal happens in a second pass, because removing items while enumerating Grid.Columns
         // would invalidate the enumerator.
         foreach ( DataGridColumn column in nonDefinedColumns )
            Grid.Columns.Remove( column );

         // Both enabled lists are emptied, while DefinedPropertyColumns stays as it is.
         _metadataColumns.Clear();
         EnabledPropertyColumns.Clear();
      }

      /// <summary>
      /// Disables the column by its name 
      /// </summary>
      /// <param name="column">Name of the column to be disabled</param>
      public void DisableColumn( string column ) {
         var columnToBeDisabled = FindColumn( column );

         if ( columnToBeDisabled != null ) {
            columnToBeDisabled.Visibility = Visibility.Collapsed;
            EnabledPropertyColumns.Remove( column );
         }
      }

      /// <summary>
      /// Disables the column by its name 
      /// </summary>
      /// <param name="metadata">Name of the column to be disabled</param>
      public void DisableColumn( LocalizedItem metadata ) {
         var columnToBeDisabled = FindColumn( metadata );

         if ( columnToBeDisabled != null ) {
            // The header stored on the grid column replaces the argument, so the removal below
            // matches the name the column actually carries.
            metadata = columnToBeDisabled.Header as LocalizedItem;
            columnToBeDisabled.Visibility = Visibility.Collapsed;

            // Every entry whose Name text equals the header's Name is removed, so duplicates are
            // cleared too. The match is case-sensitive, whereas FindColumn ignores case.
            var rowsToParse = _metadataColumns.Where( i => i.Name.ToString() == metadata.Name.ToString( ) ).ToList( );

            foreach ( var row in rowsToParse ) {
               _metadataColumns.Remove( row );
            }

            // Metadata columns are removed from the grid, not just collapsed. Enabling one again
            // rebuilds it through CreateColumn.
            Grid.Columns.Remove( columnToBeDisabled );
         }
      }

      /// <summary>
      /// Enables the column by its name 
      /// </summary>
      /// <param name="column">Name of the column to be enabled</param>
      public void EnableColumn( string column ) {
         DataGridColumn columnToBeEnabled = FindColumn( column );

         if ( columnToBeEnabled != null ) {
            columnToBeEnabled.Visibility = Visibility.Visible;

            if ( !EnabledPropertyColumns.Contains( column ) )
               EnabledPropertyColumns.Add( column );
         } else {
            // When no column matches, a new column is built with the same string as both name and
            // display text. It is then added as visible.
            var localCol = new LocalizedItem(column, column);
            columnToBeEnabled = CreateColumn( localCol );

            Grid.Columns.Add( columnToBeEnabled );

            if ( !EnabledPropertyColumns.Contains( column ) )
               EnabledPropertyColumns.Add( column );
         }
      }

      /// <summary>
      /// Enables the column by its name 
      /// </summary>
      /// <param name="metadata">Metadata of the column to be enabled</param>
      /// <param name="metaDataStorage"></param>
      public void EnableColumn( LocalizedItem metadata, MetaDataStorage metaDataStorage ) {
         var columnToBeEnabled = FindColumn( metadata );

         if ( columnToBeEnabled != null ) {
            columnToBeEnabled.Visibility = Visibility.Visible;

            // Contains relies on LocalizedItem equality. If that is reference equality, an
            // equal-named but different instance can be added twice.
            if ( !_metadataColumns.Contains( metadata ) )
               _metadataColumns.Add( metadata );

         } else {
            columnToBeEnabled = CreateColumn( metadata, metaDataStorage );
            Grid.Columns.Add( columnToBeEnabled );

            if ( !_metadataColumns.Contains( metadata ) )
               _metadataColumns.Add( metadata );

         }
      }

      /// <summary>
      /// Sets the order of the column
      /// </summary>
      /// <param name="columnId"></param>
      /// <param name="index"></param>
      public void SetColumnIndex( LocalizedItem columnId, int index ) {
         // The lookup goes through the string overload using the Name only. It throws a
         // NullReferenceException when no column matches.
         var column = FindColumn( columnId.Name.ToString() );
         column.DisplayIndex = index;
      }

      /// <summary>
      /// Sets the width of the column
      /// </summary>
      /// <param name="columnId"></param>
      /// <param name="length"></param>
      public void SetColumnWidth( LocalizedItem columnId, DataGridLength length ) {
         // This throws a NullReferenceException if no column has this name.
         var column = FindColumn( columnId );
         column.Width = length;
      }

      /// <summary>
      /// Sets the sorting direction for a given column
      /// </summary>
      /// <param name="columnId"></param>
      /// <param name="sort"></param>
      public void SetSortDirection( LocalizedItem columnId, ListSortDirection? sort ) {
         var column = FindColumn( columnId );
         column.SortDirection = sort;
         // The value cached here is the one the column holds after assignment. The cache is keyed
         // by the LocalizedItem instance that was passed in.
         _sortDescriptions[columnId] = column.SortDirection;
      }

      /// <summary>
      /// Configures the default managing system columns (i.e. Name, Current Status, ... etc.).
      /// </summary>
      public void SetupDefaultProperties() {
         /// Add the `default` columns
         var defaultColumns = new[] {
            default( SystemViewColumnsEnum ),
            SystemViewColumnsEnum.ApplicationId,
            SystemViewColumnsEnum.Name,
            SystemViewColumnsEnum.Computer,
            SystemViewColumnsEnum.Version,
            SystemViewColumnsEnum.CurrentStatus,
            SystemViewColumnsEnum.CurrentProgress,
            SystemViewColumnsEnum.InstallPath,
            SystemViewColumnsEnum.Locator,
            SystemViewColumnsEnum.ScriptTaskExecutionEnabled,

            SystemViewColumnsEnum.UseDataPipeLocalData,
            SystemViewColumnsEnum.LocalDataStatus,
            SystemViewColumnsEnum.LocalDataConnectedStatus,
            SystemViewColumnsEnum.ClientIdentifier,
            SystemViewColumnsEnum.PrimaryDataPipeServerIp, 
            SystemViewColumnsEnum.PrimaryDataPipePort,
            SystemViewColumnsEnum.UseSecondaryDataPipeServer,
            SystemViewColumnsEnum.SecondaryDataPipeServerIp,
            SystemViewColumnsEnum.SecondaryDataPipePort,
            SystemViewColumnsEnum.DedicatedDatapipeConnection,
            SystemViewColumnsEnum.TransmissionSchedule,
            SystemViewColumnsEnum.LogServer
         };

         foreach ( var column in defaultColumns ) {
            var localizedItem = new LocalizedItem(column.ToString( ), SystemManagerCommon.ResourceLookup.GetResourceString(column.ToString( )));
            // Every default column is added as visible and recorded as enabled. The hidden ones
            // are collapsed in the second pass below, after they exist on the grid.
            var newColumn = CreateColumn( localizedItem ); // We cannot set visibility, it does not exist right away

            Grid.Columns.Add( newColumn );

            EnabledPropertyColumns.Add( localizedItem.Name.ToString() );
            DefinedPropertyColumns.Add( localizedItem.Name.ToString() );
         }

         /// Hide the default columns that are not shown initially
         var columnsToRemove = new[] {
            SystemViewColumnsEnum.LocalDataStatus,
            SystemViewColumnsEnum.ScriptTaskExecutionEnabled,
            SystemViewColumnsEnum.UseDataPipeLocalData,
            SystemViewColumnsEnum.ClientIdentifier,
            SystemViewColumnsEnum.PrimaryDataPipeServerIp,
            SystemViewColumnsEnum.PrimaryDataPipePort,
            SystemViewColumnsEnum.UseSecondaryDataPipeServer,
            SystemViewColumnsEnum.SecondaryDataPipeServerIp,
            SystemViewColumnsEnum.SecondaryDataPipePort,
            SystemViewColumnsEnum.LocalDataStatus,
            SystemViewColumnsEnum.LocalDataConnectedStatus,
            SystemViewColumnsEnum.DedicatedDatapipeConnection,
            SystemViewColumnsEnum.TransmissionSchedule,
            SystemViewColumnsEnum.LogServer
         };

         foreach ( var columnToRemove in columnsToRemove ) {
            DisableColumn( columnToRemove.ToString() );
         }

      }

      /// <summary>
      /// Updates the column culture text to match the culture of the user interface.
      /// </summary>
      public void UpdateColumnCulture( MetaDataStorage metaDataStorage ) {
         // The list is rebuilt while walking the grid, so only metadata columns still present on
         // the grid end up enabled again.
         _metadataColumns.Clear();

         foreach ( var column in Grid.Columns ) {
            var localizedColumn = column.Header as LocalizedItem;

            if ( localizedColumn == null )
               continue;

            // Is this a system column?
            if ( DefinedPropertyColumns.Contains( localizedColumn.Name.ToString() ) ) {
               localizedColumn.LocalizedName = SystemManagerCommon.ResourceLookup.GetResourceString(localizedColumn.Name.ToString());
               // Only system columns that are visible are enabled again, so columns the user had
               // hidden stay hidden.
               if ( column.Visibility == Visibility.Visible )
                  EnableColumn(localizedColumn.Name.ToString());

            } else {
               // A new LocalizedItem replaces the header instance for the lookup. EnableColumn
               // then finds the existing column by Name, ignoring case, and records this new
               // instance in the enabled list.
               localizedColumn = LocalizedMetadata.GetLocalizedMetadataFieldItem( localizedColumn.Name.ToString( ) );
               EnableColumn( localizedColumn, metaDataStorage );
            }
         }
      }

      #endregion
      #region Private Methods

      #region Column Creator Methods

      /// <summary>
      /// Creates a metadata column
      /// </summary>
      /// <param name="metadataFieldName"></param>
      /// <param name="metaDataStorage"></param>
      /// <returns></returns>
      private DataGridColumn CreateColumn( LocalizedItem metadataFieldName, MetaDataStorage metaDataStorage ) {
         // The sort path indexes UserMetadata by the field name, for example
         // "Folder.UserMetadata[Region]". The cell binding adds ".Value" to the same path.
         var sortPath = string.Format( "Folder.UserMetadata[{0}]", metadataFieldName.Name );

         var column = new DataGridTemplateColumn() {
            CellTemplate = GetColumnCellTemplate( metadataFieldName.Name as string, metaDataStorage ),
            CanUserResize = true,
            CanUserSort = true,
            CanUserReorder = true,
            SortMemberPath = sortPath,
            Header = metadataFieldName,
            HeaderTemplate = GetMetadataColumnHeaderTemplate()
         };

         column.Width = DataGridLength.SizeToHeader;
         return column;
      }

      /// <summary>
      /// Returns the created DataGridColumn (i.e. DataGridTextColumn).
      /// </summary>
      /// <param name="column">Name of the column</param>
      /// <returns></returns>
      private DataGridColumn CreateColumn( LocalizedItem column ) {
         var result = new DataGridTemplateColumn();
         result.CellTemplate = GetColumnCellTemplate(column);
         result.CanUserResize = true;
         result.CanUserSort = true;
         result.CanUserReorder = true;
         result.SortMemberPath = column.Name.ToString();
         result.Width = GetWidthOfColumn(column);
         result.Header = column;
         result.HeaderTemplate = GetColumnHeaderTemplate();

         return result;
      }

      /// <summary>
      /// Searches for the column and returns it.
      /// </summary>
      /// <param name="columnName">Name of the column to be searched for.</param>
      /// <returns>The corresponding column.</returns>
      private DataGridColumn FindColumn( LocalizedItem columnName ) {
         // Matching compares Name text with ordinal, case-insensitive comparison. Columns whose
         // header is not a LocalizedItem are skipped, and the first match wins.
         return Grid.Columns.Select( c => new {
            c,
            field = c.Header as LocalizedItem
         } ).Where( a => (a.field != null) && (string.Compare( a.field.Name.ToString(), columnName.Name.ToString(), StringComparison.OrdinalIgnoreCase ) == 0) ).Select( a => a.c ).FirstOrDefault();
      }

      /// <summary>
      /// Searches for the column and returns it.
      /// </summary>
      /// <param name="columnName">Name of the column to be searched for.</param>
      /// <returns>The corresponding column.</returns>
      private DataGridColumn FindColumn( string columnName ) {
         var localizedColumn = new LocalizedItem(columnName, columnName);
         return FindColumn( localizedColumn );
      }

      /// <summary>
      /// Gets the cell binding for the column
      /// </summary>
      /// <param name="column"></param>
      /// <returns></returns>
      private BindingBase GetColumnCellBinding( LocalizedItem column ) {
         // Only Computer uses the plain value converter and shows an empty string when the binding
         // fails. Every other column passes its own name as the converter parameter.
         if ( column.Name.ToString() == SystemViewColumnsEnum.Computer.ToString()) {
            var systemBinding = new Binding() {
               Path = new PropertyPath(column.Name.ToString()),
               Converter = _columnValueConverter,
               FallbackValue = string.Empty,
               Mode = BindingMode.OneWay
            };
            return systemBinding;

         } else {
            var binding = new Binding() { 
               Path = new PropertyPath(column.Name.ToString()),
               Converter = _playerColumnValueConverter,
               ConverterParameter = column.Name.ToString(),
               Mode = BindingMode.OneWay
            };

            return binding;
         }
      }

      /// <summary>
      /// Each column is generated from a simple textblock template with a converter applied to each column
      /// </summary>
      /// <param name="metadataFieldName"></param>
      /// <param name="metaDataStorage">Metadata stored locally</param>
      /// <returns></returns>
      private DataTemplate GetColumnCellTemplate( string metadataFieldName, MetaDataStorage metaDataStorage ) {
         var template = new DataTemplate();
         var textFactoryInterval = new FrameworkElementFactory(typeof( TextBlock ));
         textFactoryInterval.SetValue( FrameworkElement.MarginProperty, new Thickness( 6, 0, 6, 0 ) );
         textFactoryInterval.SetValue( TextBlock.TextWrappingProperty, TextWrapping.NoWrap );
         textFactoryInterval.SetValue( TextBlock.TextTrimmingProperty, TextTrimming.CharacterEllipsis );
         var metaDataFormat = GetMetaDataFormat( metaDataStorage.DefaultFieldsMetaData, metadataFieldName );

         /// Check if metadatafield exists in additional fields
         if ( string.IsNullOrEmpty( metaDataFormat ) ) {
            // The lookup checks the default fields first and falls back to the additional fields
            // only when the default lookup gives null or an empty string. If neither list has the
            // field, GetMetaDataFormat returns an empty string, so the Contains test below is
            // false and the plain text binding is used.
            metaDataFormat = GetMetaDataFormat( metaDataStorage.AdditionalFieldsMetaData, metadataFieldName );
         }

         // Any format text that contains "True" (case-sensitive) routes the cell through the
         // Boolean-to-string converter. Every other format binds the raw Value with no converter.
         if ( metaDataFormat.Contains( "True" ) ) {
            // The third argument to string.Format is never used, because the format string has
            // only one placeholder. The path becomes, for example,
            // "Folder.UserMetadata[Region].Value" for a field named Region.
            textFactoryInterval.SetBinding( TextBlock.TextProperty, new Binding( string.Format( "Folder.UserMetadata[{0}].Value", metadataFieldName, StringComparison.OrdinalIgnoreCase ) ) {
               Converter = _trueFalseColumnValueConverter,
               Mode = BindingMode.OneWay
            } );
         } else {
            textFactoryInterval.SetBinding( TextBlock.TextProperty, new Binding( string.Format( "Folder.UserMetadata[{0}].Value", metadataFieldName, StringComparison.OrdinalIgnoreCase ) ) {
               Mode = BindingMode.OneWay
            } );
         }

         if ( _toolTipStyle != null ) {
            textFactoryInterval.SetValue( FrameworkElement.StyleProperty, _toolTipStyle );
         }

         template.VisualTree = textFactoryInterval;
         return template;
      }

      /// <summary>
      /// Gets the column enumeration from a string if possible, otherwise returns Name
      /// </summary>
      /// <param name="columnString"></param>
      /// <returns></returns>
      private SystemViewColumnsEnum GetColumEnum( string columnString ) {
         // Enum names are matched ignoring case. A name that matches no member is treated as Name,
         // so it falls through to the plain text template.
         foreach ( var value in (SystemViewColumnsEnum[])Enum.GetValues( typeof( SystemViewColumnsEnum ) ) ) {
            if ( string.Compare( value.ToString(), columnString, StringComparison.OrdinalIgnoreCase ) == 0 ) {
               return value;
            }
         }

         return SystemViewColumnsEnum.Name;
      }

      /// <summary>
      /// Gets the cell template for a given column type
      /// </summary>
      /// <param name="column"></param>
      /// <returns></returns>
      private DataTemplate GetColumnCellTemplate( LocalizedItem column ) {
         // Connected columns
         var columnType = GetColumEnum(column.Name.ToString());
         // The three connection columns show an image. They are tested first, so their names never
         // reach the local data branch.
         switch ( columnType ) {
            case SystemViewColumnsEnum.Connected:
            case SystemViewColumnsEnum.LocalDataConnectedStatus:
            case SystemViewColumnsEnum.DedicatedDatapipeConnection:
               return GetConnectedColumnImageCellTemplate( column );
         }

         if ( columnType == SystemViewColumnsEnum.UseDataPipeLocalData 
            || columnType == SystemViewColumnsEnum.ScriptTaskExecutionEnabled
            || columnType == SystemViewColumnsEnum.ClientIdentifier 
            || columnType == SystemViewColumnsEnum.PrimaryDataPipeServerIp 
            || columnType == SystemViewColumnsEnum.PrimaryDataPipePort 
            || columnType == SystemViewColumnsEnum.UseSecondaryDataPipeServer
            || columnType == SystemViewColumnsEnum.SecondaryDataPipeServerIp 
            || columnType == SystemViewColumnsEnum.SecondaryDataPipePort ) {
            return GetLocalDataCellTemplate( column );
         }

         // ApplicationId shows an icon plus type text. Both are bound to the same property through
         // different converters.
         if ( columnType == SystemViewColumnsEnum.ApplicationId)
            return GetColumnImageWithTextCellTemplate(column);

         var template = new DataTemplate();
         var textFactoryInterval = new FrameworkElementFactory(typeof(TextBlock));
         textFactoryInterval.SetValue( FrameworkElement.MarginProperty, new Thickness( 6, 0, 6, 0 ) );
         textFactoryInterval.SetValue( TextBlock.TextWrappingProperty, TextWrapping.NoWrap );
         textFactoryInterval.SetValue( TextBlock.TextTrimmingProperty, TextTrimming.CharacterEllipsis );

         if ( _toolTipStyle != null )
            textFactoryInterval.SetValue( FrameworkElement.StyleProperty, _toolTipStyle );

         // Push the settings into the template
         var cellBinding = GetColumnCellBinding(column);
         textFactoryInterval.SetBinding( TextBlock.TextProperty, cellBinding );
         
         template.VisualTree = textFactoryInterval;
         return template;
      }

      /// <summary>
      /// Used to set the column header. If a tooltip, it will use the tooltip value
      /// </summary>
      /// <returns></returns>
      private DataTemplate GetColumnHeaderTemplate() {
         var template = new DataTemplate();
         var textFactoryInterval = new FrameworkElementFactory(typeof(TextBlock));
         textFactoryInterval.SetValue( FrameworkElement.MarginProperty, new Thickness( 6, 0, 6, 0 ) );
         textFactoryInterval.SetValue( TextBlock.TextWrappingProperty, TextWrapping.NoWrap );
         textFactoryInterval.SetValue( TextBlock.TextTrimmingProperty, TextTrimming.CharacterEllipsis );
         // With no Path set, the binding source is the header's data context, which is the
         // LocalizedItem in Header. The resource lookup converter turns it into display text.
         textFactoryInterval.SetBinding( TextBlock.TextProperty, new Binding {
            Mode = BindingMode.OneWay,
            Converter = SystemManagerCommon.ResourceLookup
         } );

         if ( _toolTipStyle != null )
            textFactoryInterval.SetValue( FrameworkElement.StyleProperty, _toolTipStyle );

         template.VisualTree = textFactoryInterval;
         return template;
      }

      /// <summary>
      /// Converts a column to an image with text combination (i.e. Presentation State is most common)
      /// </summary>
      /// <param name="column">Column to be converted</param>
      /// <returns></returns>
      private DataTemplate GetColumnImageWithTextCellTemplate( LocalizedItem column ) {
         var template = new DataTemplate();

         // First, create the stack panel to hold the image and text contols
         var stackPanelFactory = new FrameworkElementFactory(typeof(System.Windows.Controls.StackPanel));
         stackPanelFactory.SetValue( StackPanel.OrientationProperty, System.Windows.Controls.Orientation.Horizontal );

         var imageControl = new FrameworkElementFactory(typeof(System.Windows.Controls.Image));
         imageControl.SetBinding( System.Windows.Controls.Image.SourceProperty, new Binding {
            Path = new PropertyPath(column.Name.ToString()),
            Converter = _appTypeToImageConverter,
            ConverterParameter = column.Name.ToString(),
            Mode = BindingMode.OneWay
         } );
         // Sane defaults
         imageControl.SetValue( System.Windows.Controls.Image.WidthProperty, 16.0 );
         imageControl.SetValue( System.Windows.Controls.Image.HeightProperty, 16.0 );
         imageControl.SetValue( System.Windows.Controls.Image.MarginProperty, new Thickness( 4, 0, 0, 0 ) );

         stackPanelFactory.AppendChild( imageControl );

         var textControl = new FrameworkElementFactory(typeof(TextBlock));
         textControl.SetValue( FrameworkElement.MarginProperty, new Thickness( 6, 0, 6, 0 ) );
         textControl.SetValue( TextBlock.TextWrappingProperty, TextWrapping.NoWrap );
         textControl.SetValue( TextBlock.TextTrimmingProperty, TextTrimming.CharacterEllipsis );

         if ( _toolTipStyle != null )
            textControl.SetValue( FrameworkElement.StyleProperty, _toolTipStyle );

         textControl.SetBinding( TextBlock.TextProperty, new Binding {
            Path = new PropertyPath(column.Name.ToString()),
            Converter = _appTypeToStringConverter,
            ConverterParameter = column.Name.ToString(),
            Mode = BindingMode.OneWay
         } );

         // Finalize the template
         stackPanelFactory.AppendChild( textControl );
         template.VisualTree = stackPanelFactory;
         return template;
      }

      /// <summary>
      /// Used for local data columns when local data is enabled
      /// </summary>
      /// <param name="column"></param>
      /// <returns></returns>
      private DataTemplate GetLocalDataCellTemplate( LocalizedItem column ) {
         var template = new DataTemplate();
         var textFactoryInterval = new FrameworkElementFactory(typeof( TextBlock ));
         textFactoryInterval.SetValue( FrameworkElement.MarginProperty, new Thickness( 6, 0, 6, 0 ) );
         textFactoryInterval.SetValue( TextBlock.TextWrappingProperty, TextWrapping.NoWrap );
         textFactoryInterval.SetValue( TextBlock.TextTrimmingProperty, TextTrimming.CharacterEllipsis );

         if ( _toolTipStyle != null )
            textFactoryInterval.SetValue( FrameworkElement.StyleProperty, _toolTipStyle );

         var multiBinding = new MultiBinding
         {
            Converter = _localDataConverter,
            ConverterParameter = column.Name.ToString()
         };

         // The first binding passes the whole row item, and the second passes the column's own
         // property. The converter receives both, together with the column name as its parameter.
         multiBinding.Bindings.Add( new Binding( ".") {
            Mode = BindingMode.OneWay,
         } );

         multiBinding.Bindings.Add( new Binding( column.Name.ToString()) {
            Mode = BindingMode.OneWay,
         } );

         textFactoryInterval.SetBinding( TextBlock.TextProperty, multiBinding );
         template.VisualTree = textFactoryInterval;
         return template;
      }

      /// <summary>
      /// Creates an image cell template for the connection status columns
      /// </summary>
      /// <param name="column"></param>
      /// <returns></returns>
      private DataTemplate GetConnectedColumnImageCellTemplate( LocalizedItem column ) {
         var template = new DataTemplate();
         var imageFactoryInterval = new FrameworkElementFactory(typeof( System.Windows.Controls.Image ));
         imageFactoryInterval.SetValue( FrameworkElement.MarginProperty, new Thickness( 2, 2, 2, 2 ) );
         imageFactoryInterval.SetBinding( System.Windows.Controls.Image.SourceProperty, new Binding {
            Path = new PropertyPath(column.Name.ToString()),
            Converter = _connectedConverter,
            ConverterParameter = column.Name.ToString(),
            Mode = BindingMode.OneWay
         } );
         template.VisualTree = imageFactoryInterval;
         return template;
      }

      /// <summary>
      /// Used to set the column header. If a tooltip, it will use the tooltip value
      /// </summary>
      /// <returns></returns>
      private DataTemplate GetMetadataColumnHeaderTemplate()
      {
         var template = new DataTemplate();
         var textFactoryInterval = new FrameworkElementFactory(typeof(TextBlock));
         textFactoryInterval.SetValue( FrameworkElement.MarginProperty, new Thickness( 6, 0, 6, 0 ) );
         textFactoryInterval.SetValue( TextBlock.TextWrappingProperty, TextWrapping.NoWrap );
         textFactoryInterval.SetValue( TextBlock.TextTrimmingProperty, TextTrimming.CharacterEllipsis );
         // Metadata headers use their own converter instead of the resource lookup that the system
         // columns use.
         textFactoryInterval.SetBinding( TextBlock.TextProperty, new Binding {
            Mode = BindingMode.OneWay,
            Converter = new ApplicationMetadataHeaderConverter()
         } );

         if ( _toolTipStyle != null )
            textFactoryInterval.SetValue( FrameworkElement.StyleProperty, _toolTipStyle );

         template.VisualTree = textFactoryInterval;
         return template;
      }

      /// <summary>
      /// Get the metadata format to render the proper display for that field, returns an empty string if not found
      /// </summary>
      /// <param name="xmlData">Metadata stored locally</param>
      /// <param name="fieldName">Name of the metadata field to search for</param>
      /// <returns></returns>
      private string GetMetaDataFormat( System.Xml.Linq.XElement xmlData, string fieldName ) {
         var metaDataName = string.Empty;

         // This scans only direct child elements whose name upper-cases to "GROUP", and then each
         // child of those groups. The first child whose "name" attribute matches fieldName,
         // ignoring case, supplies the "format" attribute. A child with no "name" or "format"
         // attribute throws here.
         foreach (var xmlElement in xmlData.Elements()) {
            if (xmlElement.Name.ToString().ToUpper().Equals("GROUP")) {
               metaDataName = xmlElement.Attribute("name").Value;

               foreach (var xmlElementIter in xmlElement.Elements()) {
                  if (fieldName.ToLower().Equals(xmlElementIter.Attribute("name").Value.ToLower()))
                     return xmlElementIter.Attribute("format").Value;
               }
            }
         }

         return string.Empty;
      }

      /// <summary>
      /// Sets the width of each column based on its content
      /// </summary>
      /// <param name="column"></param>
      /// <returns></returns>
      private DataGridLength GetWidthOfColumn( LocalizedItem column ) {
         // Fixed widths are in device-independent pixels. Names are matched ignoring case.
         // Hard-drive columns fit their header, and every other column sizes automatically.
         if ( string.Compare( column.Name.ToString(), SystemViewColumnsEnum.Name.ToString(), StringComparison.OrdinalIgnoreCase ) == 0 ) {
            return new DataGridLength( 200 );
         }

         if (column.Name.ToString().Equals(SystemViewColumnsEnum.Computer.ToString(), StringComparison.OrdinalIgnoreCase)
            || column.Name.ToString().Equals(SystemViewColumnsEnum.LogServer.ToString(), StringComparison.OrdinalIgnoreCase)) {
            return new DataGridLength( 120 );
         }

         if ( string.Compare( column.Name.ToString(), SystemViewColumnsEnum.Connected.ToString(), StringComparison.OrdinalIgnoreCase ) == 0 ) {
            return new DataGridLength( 90 );
         }

         if ( string.Compare( column.Name.ToString(), SystemViewColumnsEnum.Version.ToString(), StringComparison.OrdinalIgnoreCase ) == 0 ) {
            return new DataGridLength( 140 );
         }

         if ( string.Compare( column.Name.ToString(), SystemViewColumnsEnum.ApplicationId.ToString(), StringComparison.OrdinalIgnoreCase ) == 0 ) {
            return new DataGridLength( 180 );
         }

         if ( string.Compare( column.Name.ToString(), SystemViewColumnsEnum.HardDriveFreeSpace.ToString(), StringComparison.OrdinalIgnoreCase ) == 0 ||
              string.Compare( column.Name.ToString(), SystemViewColumnsEnum.HardDriveTotalSize.ToString(), StringComparison.OrdinalIgnoreCase ) == 0 ) {
            return DataGridLength.SizeToHeader;
         }

         return DataGridLength.Auto;
      }

      #endregion

      /// <summary>
      /// Loads the XAML tooltip style
      /// </summary>
      private void LoadToolTipStyleResource() {
         var resourceDictionary = new ResourceDictionary {
            Source = new Uri( "/Daltemex.Controls;component/StandardGrid/TextBlockServiceDictionary.xaml", UriKind.RelativeOrAbsolute )
         };

         // A newly constructed object is never null, so this test is always true.
         if ( resourceDictionary != null ) {
            try {
               // If the style is missing or the dictionary fails to load, the style stays null.
               // Every template then skips applying it.
               _toolTipStyle = new Style( typeof( TextBlock ), resourceDictionary["TextBlockService"] as Style );
            }
            catch ( Exception ) {
               // Do not do anything for tooltip style not loading
                _toolTipStyle = null;
            }
         }
      }
      #endregion
   }
}
