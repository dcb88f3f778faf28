/*
 * Builds and tracks the columns of a StandardGridControl whose rows expose properties named after
 * ApplicationColumnsEnum values and a Folder.UserMetadata collection. Each column is identified
 * only by its Header, which is an ApplicationColumnsEnum value for a property column or a
 * LocalizedItem for a user-metadata column, and every lookup goes through FindColumn, which
 * matches on that header. EnableColumn reuses an existing column or creates one from DataTemplates
 * built in code, whose bindings share the converter instances made in the constructor. Two lists
 * record which columns are currently enabled, in the order they were enabled. A disabled property
 * column stays in the grid, collapsed, and is reused by a later enable, while a disabled metadata
 * column is removed from the grid.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Xml.Linq;
using Daltemex.Common;
using Daltemex.Controls;
using Daltemex.Controls.Converters;
using Daltemex.Controls.Localization;
using Daltemex.Controls.StandardGrid;
using Daltemex.Data;
using ColumnValueConverter = Daltemex.Common.ColumnValueConverter;

namespace Daltemex.PlayerView.Common
{
    /// <summary>
    /// It sets dependency properties on grid columns, and WPF allows that only on the thread that
    /// owns the grid, so every public call must come from that thread.
    /// </summary>
    public sealed class ColumnController : IColumnController
    {
        /// <summary>
        /// The converters below are created once per controller and handed to every binding it
        /// builds, so one instance serves all rows and all columns of the same kind.
        /// </summary>
        private readonly CompareBitValueConverter _compareBitConverter;
        private readonly LocalDataConnectionConverter _connectedConverter;
        private readonly PlayerColumnDataConverter _localDataConverter;
        /// <summary>
        /// Holds the LocalizedItem instances passed to EnableColumn, in enable order. DisableColumn
        /// removes an item, and DisableAllColumns and UpdateColumnCulture clear the whole list.
        /// </summary>
        private readonly List<LocalizedItem> _metadataColumns;
        private readonly PlayerColumnValueConverter _playerColumnValueConverter;
        /// <summary>
        /// Declared through the file's alias, so the type is Daltemex.Common.ColumnValueConverter.
        /// It is bound only for the Computer column.
        /// </summary>
        private readonly ColumnValueConverter _columnValueConverter;
        /// <summary>
        /// Enabled property columns in enable order. A collapsed column leaves this list but stays
        /// in Grid.Columns.
        /// </summary>
        private readonly List<ApplicationColumnsEnum> _propertyColumns;
        /// <summary>
        /// Keyed by whatever id SetSortDirection received, either an ApplicationColumnsEnum value
        /// or a LocalizedItem. A later call for the same id overwrites the entry.
        /// </summary>
        private readonly Dictionary<object, ListSortDirection?> _sortDescriptions;
        private readonly EnableValueConverter _syncEnableConverter;
        private readonly BooleanToStringConverter _trueFalseColumnValueConverter;
        private readonly SpotContentInterruptConverter _spotInterruptConverter;
        private readonly MissingItemsColorConverter _missingItemsConverter;
        /// <summary>
        /// Set once by LoadToolTipStyleResource and possibly null. Every text template checks it
        /// before applying it.
        /// </summary>
        private Style _toolTipStyle;
        /// <summary>
        /// Returns a new array on each read, so callers cannot change the controller's list through
        /// it. The order is enable order, not the grid's DisplayIndex order.
        /// </summary>
        public LocalizedItem[] EnabledMetadataColumns
        {
            get { return _metadataColumns.ToArray(); }
        }

        public ApplicationColumnsEnum[] EnabledPropertyColumns
        {
            get { return _propertyColumns.ToArray(); }
        }
        
        /// <summary>
        /// The grid whose Columns collection every method reads and changes. It is fixed by the
        /// constructor.
        /// </summary>
        public StandardGridControl Grid { get; private set; }

        /// <summary>
        /// Creates no columns. The caller adds them later through SetupDefaultProperties or
        /// EnableColumn.
        /// </summary>
        public ColumnController(StandardGridControl gridControl)
        {
            Grid = gridControl;

            _propertyColumns = new List<ApplicationColumnsEnum>();
            _metadataColumns = new List<LocalizedItem>();
            _playerColumnValueConverter = new PlayerColumnValueConverter();
            _columnValueConverter = new ColumnValueConverter();
            _connectedConverter = new LocalDataConnectionConverter();
            _compareBitConverter = new CompareBitValueConverter();
            _syncEnableConverter = new EnableValueConverter();
            _sortDescriptions = new Dictionary<object, ListSortDirection?>();
            _trueFalseColumnValueConverter = new BooleanToStringConverter();
            _localDataConverter = new PlayerColumnDataConverter();
            _spotInterruptConverter = new SpotContentInterruptConverter();
            _missingItemsConverter = new MissingItemsColorConverter();

            // Runs after the converters are built and before any template exists. Templates copy
            // _toolTipStyle only when they are created, so a column built before this call would
            // never get the style.
            LoadToolTipStyleResource();
        }

        /// <summary>
        /// Collapses every column and removes every column not keyed by an ApplicationColumnsEnum
        /// value. Property columns survive, hidden, for reuse, while metadata columns must be
        /// created again by EnableColumn.
        /// </summary>
        public void DisableAllColumns()
        {
            // Removals are collected first and done after the loop, because changing Grid.Columns
            // while a foreach walks it makes the enumerator throw.
            List<DataGridColumn> nullHeaderedColumns = new List<DataGridColumn>();
            foreach (DataGridColumn column in Grid.Columns)
            {
                // Covers LocalizedItem headers as well as any column whose header is null or of
                // another type.
                if (!(column.Header is ApplicationColumnsEnum))
                {
                    nullHeaderedColumns.Add(column);
                }

                column.Visibility = Visibility.Collapsed;
            }

            foreach (var column in nullHeaderedColumns)
            {
                Grid.Columns.Remove(column);
            }

            // Both lists are emptied, so EnabledMetadataColumns and EnabledPropertyColumns report
            // nothing until columns are enabled again.
            _metadataColumns.Clear();
            _propertyColumns.Clear();
        }

        /// <summary>
        /// An id with no column in the grid is ignored. A found column is only collapsed, so its
        /// width, index and sort direction are kept for a later EnableColumn.
        /// </summary>
        public void DisableColumn(ApplicationColumnsEnum column)
        {
            DataGridColumn gridColumn = FindColumn(column);
            if (gridColumn != null)
            {
                gridColumn.Visibility = Visibility.Collapsed;
                _propertyColumns.Remove(column);
            }
        }

        /// <summary>
        /// Matches by the text of Name, so the caller may pass a different LocalizedItem instance
        /// that carries the same name.
        /// </summary>
        public void DisableColumn(LocalizedItem metadata)
        {
            DataGridColumn gridColumn = FindColumn(metadata);
            if (gridColumn != null)
            {
                // Remove is given the header's own instance, which is the one added to
                // _metadataColumns when the column was created, instead of the caller's lookalike.
                metadata = gridColumn.Header as LocalizedItem;
                gridColumn.Visibility = Visibility.Collapsed;
                _metadataColumns.Remove(metadata);
                // Unlike property columns, the metadata column leaves the grid, so enabling it
                // again builds a fresh column with default width and position.
                Grid.Columns.Remove(gridColumn);
            }
        }

        /// <summary>
        /// Makes the column visible if it is already in the grid. Otherwise it builds the column,
        /// appends it at the end of Grid.Columns and records it.
        /// </summary>
        public void EnableColumn(ApplicationColumnsEnum column)
        {
            DataGridColumn gridColumn = FindColumn(column);
            if (gridColumn != null)
            {
                gridColumn.Visibility = Visibility.Visible;
                // Guards against a duplicate entry when a column that is already visible is
                // enabled a second time.
                if (!_propertyColumns.Contains(column))
                {
                    _propertyColumns.Add(column);
                }
            }
            else
            {
                // Reached only when no column has this header, so the new column cannot duplicate
                // one in the grid.
                gridColumn = CreateColumn(column);
                Grid.Columns.Add(gridColumn);
                _propertyColumns.Add(column);
            }
        }

        /// <summary>
        /// metaDataStorage is read only when a new column has to be built, where it supplies the
        /// field's format for the cell template.
        /// </summary>
        public void EnableColumn(LocalizedItem metadata, MetaDataStorage metaDataStorage)
        {
            DataGridColumn gridColumn = FindColumn(metadata);
            if (gridColumn != null)
            {
                gridColumn.Visibility = Visibility.Visible;
                // Contains depends on LocalizedItem equality, whereas FindColumn compares only the
                // Name text.
                if (!_metadataColumns.Contains(metadata))
                {
                    _metadataColumns.Add(metadata);
                }
            }
            else
            {
                gridColumn = CreateColumn(metadata, metaDataStorage);
                Grid.Columns.Add(gridColumn);
                _metadataColumns.Add(metadata);
            }
        }

        /// <summary>
        /// The id must name a column already in the grid. For an unknown id, FindColumn returns
        /// null and the assignment throws.
        /// </summary>
        public void SetColumnIndex(object columnId, int index)
        {
            DataGridColumn gridColumn = FindColumn(columnId);
            gridColumn.DisplayIndex = index;
        }

        /// <summary>
        /// Same precondition as SetColumnIndex: the id must match a column in the grid.
        /// </summary>
        public void SetColumnWidth(object columnId, DataGridLength length)
        {
            DataGridColumn gridColumn = FindColumn(columnId);
            gridColumn.Width = length;
        }

        /// <summary>
        /// The column's own SortDirection is set, and its value is then read back into
        /// _sortDescriptions under the same id, so a null direction is stored as well.
        /// </summary>
        public void SetSortDirection(object columnId, ListSortDirection? sort)
        {
            DataGridColumn gridColumn = FindColumn(columnId);
            gridColumn.SortDirection = sort;
            _sortDescriptions[columnId] = gridColumn.SortDirection;
        }

        /// <summary>
        /// Appends every column in the first array without checking for existing headers, then
        /// collapses those named in the second array. It is meant for a grid that holds none of
        /// these columns yet. A second call would add duplicates, and FindColumn would only ever
        /// see the first of each.
        /// </summary>
        public void SetupDefaultProperties()
        {
            // Creation order sets the initial left-to-right order of the columns, including the
            // columns hidden below.
            ApplicationColumnsEnum[] defaultColumns = new[]
                                                          {
                                                              default(ApplicationColumnsEnum),
                                                              ApplicationColumnsEnum.Name,
                                                              ApplicationColumnsEnum.Version,
                                                              ApplicationColumnsEnum.Computer,
                                                              ApplicationColumnsEnum.CurrentAssignment,
                                                              ApplicationColumnsEnum.CurrentStatus,
                                                              ApplicationColumnsEnum.CurrentProgress,
                                                              ApplicationColumnsEnum.WindowState,
                                                              ApplicationColumnsEnum.Width,
                                                              ApplicationColumnsEnum.Height,
                                                              ApplicationColumnsEnum.HardDriveFreeSpace,
                                                              ApplicationColumnsEnum.ScriptTaskExecutionEnabled,
                                                              ApplicationColumnsEnum.UseDataPipeLocalDataInfo,
                                                              ApplicationColumnsEnum.ClientIdentifier,
                                                              ApplicationColumnsEnum.PrimaryDataPipeServerIp,
                                                              ApplicationColumnsEnum.PrimaryDataPipePort,
                                                              ApplicationColumnsEnum.UseSecondaryDataPipeServer,
                                                              ApplicationColumnsEnum.SecondaryDataPipeServerIp,
                                                              ApplicationColumnsEnum.SecondaryDataPipePort,
                                                              ApplicationColumnsEnum.LocalDataServerId,
                                                              ApplicationColumnsEnum.LocalDataConnectedStatus,
                                                              ApplicationColumnsEnum.TransmissionSchedulePath,
                                                              ApplicationColumnsEnum.PendingAssignment,
                                                              ApplicationColumnsEnum.PendingTransmission,
                                                          ApplicationColumnsEnum.SpotContentSchedulePath,
                                                          ApplicationColumnsEnum.SpotContentInterrupt,
                                                          ApplicationColumnsEnum.LogServer,
                                                          ApplicationColumnsEnum.DisconnectedIndicator
                                                          };
            // Each column goes straight into the grid and the enabled list, skipping
            // EnableColumn's lookup.
            foreach (ApplicationColumnsEnum column in defaultColumns)
            {
                DataGridColumn gridColumn = CreateColumn(column);
                Grid.Columns.Add(gridColumn);
                _propertyColumns.Add(column);
            }

            {
                // Every entry except DedicatedDatapipeConnection was created above. For that one,
                // DisableColumn finds no column and does nothing. After the loop, Name through
                // HardDriveFreeSpace remain visible, and the rest stay in the grid, collapsed,
                // ready for EnableColumn.
                ApplicationColumnsEnum[] notUsedColumns = new[]
                                                              {ApplicationColumnsEnum.ScriptTaskExecutionEnabled,
                                                                ApplicationColumnsEnum.UseDataPipeLocalDataInfo,
                                                                ApplicationColumnsEnum.ClientIdentifier,
                                                                ApplicationColumnsEnum.PrimaryDataPipeServerIp,
                                                                ApplicationColumnsEnum.PrimaryDataPipePort,
                                                                ApplicationColumnsEnum.UseSecondaryDataPipeServer,
                                                                ApplicationColumnsEnum.SecondaryDataPipeServerIp,
                                                                ApplicationColumnsEnum.SecondaryDataPipePort,
                                                                ApplicationColumnsEnum.LocalDataConnectedStatus,
                                                                ApplicationColumnsEnum.LocalDataServerId,
                                                                ApplicationColumnsEnum.DedicatedDatapipeConnection,
                                                                ApplicationColumnsEnum.TransmissionSchedulePath,
                                                                ApplicationColumnsEnum.PendingAssignment,
                                                                ApplicationColumnsEnum.PendingTransmission,
                                                              ApplicationColumnsEnum.SpotContentSchedulePath,
                                                              ApplicationColumnsEnum.SpotContentInterrupt,
                                                              ApplicationColumnsEnum.LogServer,
                                                              ApplicationColumnsEnum.DisconnectedIndicator
                                                              };
                // DisableColumn also removes each entry from _propertyColumns, so
                // EnabledPropertyColumns lists only the visible ones.
                foreach (ApplicationColumnsEnum column in notUsedColumns)
                {
                    DisableColumn(column);
                }
            }
        }

        /// <summary>
        /// Refreshes header text after a culture change. Property headers are invalidated, and each
        /// metadata column is re-registered with a LocalizedItem looked up again by its name.
        /// </summary>
        public void UpdateColumnCulture(MetaDataStorage metaDataStorage)
        {
            // The list is rebuilt inside the loop from the freshly looked-up items.
            _metadataColumns.Clear();
            foreach (DataGridColumn column in Grid.Columns)
            {
                if (column.Header is ApplicationColumnsEnum)
                {
                    // Invalidating HeaderProperty makes WPF re-evaluate the header, which lets the
                    // header template's localizing converter produce text in the new culture.
                    column.InvalidateProperty(DataGridColumn.HeaderProperty);
                }
                else
                {
                    LocalizedItem localizedItem = column.Header as LocalizedItem;
                    if (localizedItem != null)
                    {
                        // The lookup goes by the name text of the item the column already holds,
                        // for example the name of a user field whose display label changes between
                        // cultures.
                        localizedItem = LocalizedMetadata.GetLocalizedMetadataFieldItem(localizedItem.Name.ToString());
                        // Provided the returned item keeps the same Name, FindColumn finds this
                        // same column. EnableColumn then only sets it visible and appends the new
                        // item to the list, and never adds to Grid.Columns while the loop
                        // enumerates it. The header itself still holds the earlier item.
                        EnableColumn(localizedItem, metaDataStorage);
                    }
                }
            }
        }

        /// <summary>
        /// Sorting goes through the row's metadata entry. For a field named Region, SortMemberPath
        /// becomes Folder.UserMetadata[Region], while the cell text binds one step deeper, to
        /// .Value.
        /// </summary>
        private DataGridColumn CreateColumn(LocalizedItem metadataFieldName, MetaDataStorage metaDataStorage)
        {
           return new DataGridTemplateColumn
            {
                CellTemplate = GetColumnCellTemplate(metadataFieldName.Name as string, metaDataStorage),
                CanUserResize = true,
                CanUserSort = true,
                CanUserReorder = true,
                SortMemberPath = string.Format("Folder.UserMetadata[{0}]", metadataFieldName.Name),
                Header = metadataFieldName,
                HeaderTemplate = GetMetadataColumnHeaderTemplate(),
                Width = DataGridLength.SizeToHeader
            };
        }

        /// <summary>
        /// SortMemberPath is the enum name, so the row type must expose a property with that exact
        /// name. For CurrentStatus, the path is CurrentStatus.
        /// </summary>
        private DataGridColumn CreateColumn(ApplicationColumnsEnum column)
        {
            return new DataGridTemplateColumn
                       {
                           CellTemplate = GetColumnCellTemplate(column),
                           CanUserResize = true,
                           CanUserSort = true,
                           CanUserReorder = true,
                           SortMemberPath = column.ToString(),
                           Width = GetWidthOfColumn(column),
                           Header = column,
                           HeaderTemplate = GetColumnHeaderTemplate()
                       };
        }

        /// <summary>
        /// Compares Name by its string form, and the first match wins. Columns with other header
        /// types are skipped before Name is read.
        /// </summary>
        private DataGridColumn FindColumn(LocalizedItem metadataFieldName)
        {
            var ans =
                Grid.Columns.Select(c => new {c, field = c.Header as LocalizedItem})
                    .Where(a => a.field != null && a.field.Name.ToString() == metadataFieldName.Name.ToString())
                    .Select(a => a.c)
                    .FirstOrDefault();
            return ans;
        }

        /// <summary>
        /// The is test comes before the unboxing cast, so metadata columns or a null header never
        /// reach the cast, which would throw for them.
        /// </summary>
        private DataGridColumn FindColumn(ApplicationColumnsEnum column)
        {
            return Grid.Columns.Where(c => c.Header is ApplicationColumnsEnum && (ApplicationColumnsEnum)c.Header == column).FirstOrDefault();
        }

        /// <summary>
        /// Any id that is not an ApplicationColumnsEnum value goes down the LocalizedItem path. An
        /// id of another type becomes a null item there, and that null is dereferenced as soon as a
        /// metadata column is compared.
        /// </summary>
        private DataGridColumn FindColumn(object columnId)
        {
            DataGridColumn gridColumn;
            if (columnId is ApplicationColumnsEnum)
            {
                gridColumn = FindColumn((ApplicationColumnsEnum)columnId);
            }
            else
            {
                LocalizedItem metadataFieldName = columnId as LocalizedItem;
                gridColumn = FindColumn(metadataFieldName);
            }

            return gridColumn;
        }

        /// <summary>
        /// Chooses the text binding for a property column. Most columns bind the row property with
        /// the same name through _playerColumnValueConverter, with the enum value as parameter.
        /// SyncPort, SyncParent, SpotContentInterrupt and Computer get their own binding.
        /// </summary>
        private BindingBase GetColumnCellBinding(ApplicationColumnsEnum column)
        {
            // SyncPort combines two inputs in _syncEnableConverter. One is whether the row's
            // SyncState carries the AsParent flag, as tested by _compareBitConverter. The other is
            // the port's own converted value. If the binding fails, the cell shows an empty
            // string.
            if (column == ApplicationColumnsEnum.SyncPort)
            {
                var multiBinding = new MultiBinding
                                       {
                                           Converter = _syncEnableConverter,
                                           FallbackValue = string.Empty,
                                           Mode = BindingMode.OneWay
                                       };
                // The path is SyncState, not the column's own property. The converter parameter
                // chooses which flag is tested.
                multiBinding.Bindings.Add(new Binding
                                              {
                                                  Path = new PropertyPath(ApplicationColumnsEnum.SyncState.ToString()),
                                                  Converter = _compareBitConverter,
                                                  ConverterParameter = SyncState.AsParent,
                                                  Mode = BindingMode.OneWay
                                              });
                // The second input is the same value a plain column would show, so
                // _syncEnableConverter receives the flag result first and the display value
                // second.
                multiBinding.Bindings.Add(new Binding
                                              {
                                                  Path = new PropertyPath(column.ToString()),
                                                  Converter = _playerColumnValueConverter,
                                                  ConverterParameter = column,
                                                  Mode = BindingMode.OneWay
                                              });
                return multiBinding;
            }
            
            // Mirrors the SyncPort case but tests the AsChild flag, and feeds the SyncParent value
            // as the second input.
            if (column == ApplicationColumnsEnum.SyncParent)
            {
                var multiBinding = new MultiBinding
                                       {
                                           Converter = _syncEnableConverter,
                                           FallbackValue = string.Empty,
                                           Mode = BindingMode.OneWay
                                       };
                multiBinding.Bindings.Add(new Binding
                                              {
                                                  Path = new PropertyPath(ApplicationColumnsEnum.SyncState.ToString()),
                                                  Converter = _compareBitConverter,
                                                  ConverterParameter = SyncState.AsChild,
                                                  Mode = BindingMode.OneWay
                                              });
                multiBinding.Bindings.Add(new Binding
                                              {
                                                  Path = new PropertyPath(column.ToString()),
                                                  Converter = _playerColumnValueConverter,
                                                  ConverterParameter = column,
                                                  Mode = BindingMode.OneWay
                                              });
                return multiBinding;
            }

            // Uses its dedicated converter with no converter parameter, and falls back to an empty
            // string.
            if (column == ApplicationColumnsEnum.SpotContentInterrupt)
            {
                var ans = new Binding
                {
                    Path = new PropertyPath(ApplicationColumnsEnum.SpotContentInterrupt.ToString()),
                    Converter = _spotInterruptConverter,
                    FallbackValue = string.Empty,
                    Mode = BindingMode.OneWay
                };
                return ans;
            }

            // Computer skips _playerColumnValueConverter and passes no parameter to the aliased
            // converter.
            if (column == ApplicationColumnsEnum.Computer)
            {
                var ans = new Binding
                {
                    Path = new PropertyPath(ApplicationColumnsEnum.Computer.ToString()),
                    Converter = _columnValueConverter,
                    FallbackValue = string.Empty,
                    Mode = BindingMode.OneWay
                };

                return ans;
            }

            // The default path is the enum name. For Version, the binding reads the row's Version
            // property and passes ApplicationColumnsEnum.Version to the converter.
            return new Binding
                       {
                           Path = new PropertyPath(column.ToString()),
                           Converter = _playerColumnValueConverter,
                           ConverterParameter = column,
                           Mode = BindingMode.OneWay
                       };
        }

        /// <summary>
        /// Returns a foreground binding only for CurrentAssignment, and null for every other
        /// column. A null result leaves Foreground unbound, so the text keeps its inherited or
        /// styled color.
        /// </summary>
        private BindingBase GetColumnColorBinding(ApplicationColumnsEnum column)
        {
            if (column == ApplicationColumnsEnum.CurrentAssignment)
            {
                // _missingItemsConverter receives CurrentAssignment and then CurrentProgress, both
                // unconverted. Black is used when the binding cannot produce a value.
                var multiBinding = new MultiBinding
                {
                    Converter = _missingItemsConverter,
                    FallbackValue = System.Windows.Media.Brushes.Black,
                    Mode = BindingMode.OneWay
                };
                multiBinding.Bindings.Add(new Binding
                {
                    Path = new PropertyPath(ApplicationColumnsEnum.CurrentAssignment.ToString()),
                    Mode = BindingMode.OneWay
                });
                multiBinding.Bindings.Add(new Binding
                {
                    Path = new PropertyPath(ApplicationColumnsEnum.CurrentProgress.ToString()),
                    Mode = BindingMode.OneWay
                });
                return multiBinding;
            }

            // The caller checks for null before calling SetBinding.
            return null;
        }

        /// <summary>
        /// Builds a one-way TextBlock cell for a user-metadata field. The format is looked up in
        /// the default field definitions first, then in the additional ones.
        /// </summary>
        private DataTemplate GetColumnCellTemplate(string metadataFieldName, MetaDataStorage metaDataStorage)
        {
            DataTemplate template = new DataTemplate();
            
            FrameworkElementFactory factory = new FrameworkElementFactory(typeof(TextBlock));
            // Values set on the factory are local values, which in WPF outrank the style applied
            // below, so the style cannot override this margin, the wrapping or the trimming.
            factory.SetValue(FrameworkElement.MarginProperty, new Thickness(6, 0, 6, 0));
            factory.SetValue(TextBlock.TextWrappingProperty, TextWrapping.NoWrap);
            factory.SetValue(TextBlock.TextTrimmingProperty, TextTrimming.CharacterEllipsis);

            // An empty result means the default definitions have no field with this name, and only
            // then are the additional definitions searched.
            string metadataFormat = GetMetaDataFormat(metaDataStorage.DefaultFieldsMetaData, metadataFieldName);
            
            if (string.IsNullOrEmpty(metadataFormat))
            {
                metadataFormat = GetMetaDataFormat(metaDataStorage.AdditionalFieldsMetaData, metadataFieldName);
            }
            
            // GetMetaDataFormat returns an empty string when neither source has the field, and
            // then this test is false and the plain binding is used. Any format text containing
            // True, compared case-sensitively, is treated as a Boolean field and shown through
            // _trueFalseColumnValueConverter.
            if (metadataFormat.Contains("True"))
            {
                factory.SetBinding(TextBlock.TextProperty, new Binding
                                                               {
                                                                   Path = new PropertyPath("Folder.UserMetadata[" + metadataFieldName + "].Value"),
                                                                   Converter = _trueFalseColumnValueConverter,
                                                                   Mode = BindingMode.OneWay
                                                               });    
            }
            else
            {
                // Shows the raw Value of the metadata entry, with no converter or fallback.
                factory.SetBinding(TextBlock.TextProperty, new Binding
                                                               {
                                                                   Path = new PropertyPath("Folder.UserMetadata[" + metadataFieldName + "].Value"),
                                                                   Mode = BindingMode.OneWay
                                                               });
            }

            // Without the style, the cell is still built, just without the shared TextBlock
            // styling.
            if (_toolTipStyle != null)
            {
                factory.SetValue(FrameworkElement.StyleProperty, _toolTipStyle);
            }
            
            template.VisualTree = factory;
            return template;
        }

        /// <summary>
        /// Picks one of three cell kinds. Connection columns show an image, the local-data and flag
        /// columns get a multi-bound text, and every other column gets a text bound by
        /// GetColumnCellBinding, with an optional foreground color.
        /// </summary>
        private DataTemplate GetColumnCellTemplate(ApplicationColumnsEnum column)
        {
            switch (column)
            {
                case ApplicationColumnsEnum.Connected:
                case ApplicationColumnsEnum.LocalDataConnectedStatus:
                case ApplicationColumnsEnum.DedicatedDatapipeConnection:
                    return GetConnectedColumnImageCellTemplate(column);
            }
            // A separate switch is used, but the first switch returns on its cases, so a column
            // can fall into at most one of the two groups.
            switch (column)
            {
                case ApplicationColumnsEnum.UseDataPipeLocalDataInfo:
                case ApplicationColumnsEnum.UseSecondaryDataPipeServer:
                case ApplicationColumnsEnum.ScriptTaskExecutionEnabled:
                case ApplicationColumnsEnum.DisconnectedIndicator:
                    return GetLocalDataCellTemplate(column);
            }

            // Same TextBlock setup as the metadata cells: side margin of 6, no wrapping, ellipsis
            // trimming.
            DataTemplate template = new DataTemplate();
            FrameworkElementFactory factory = new FrameworkElementFactory(typeof(TextBlock));
            factory.SetValue(FrameworkElement.MarginProperty, new Thickness(6, 0, 6, 0));
            factory.SetValue(TextBlock.TextWrappingProperty, TextWrapping.NoWrap);
            factory.SetValue(TextBlock.TextTrimmingProperty, TextTrimming.CharacterEllipsis);

            if (_toolTipStyle != null)
            {
                factory.SetValue(FrameworkElement.StyleProperty, _toolTipStyle);
            }

            // This binding may be a MultiBinding, which SetBinding accepts through BindingBase.
            BindingBase textBinding = GetColumnCellBinding(column);
            factory.SetBinding(TextBlock.TextProperty, textBinding);

            // Only CurrentAssignment gets a color binding at present, so only its text can change
            // color per row.
            BindingBase colorBinding = GetColumnColorBinding(column);
            if (colorBinding != null)
            {
                factory.SetBinding(TextBlock.ForegroundProperty, colorBinding);
                
            }

            template.VisualTree = factory;
            return template;
        }

        /// <summary>
        /// The TextBlock binding has no path, so it shows the header object itself. For a property
        /// column that is the ApplicationColumnsEnum value, turned into display text by the
        /// localizing enum converter.
        /// </summary>
        private DataTemplate GetColumnHeaderTemplate()
        {
            DataTemplate template = new DataTemplate();
            
            FrameworkElementFactory factory = new FrameworkElementFactory(typeof(TextBlock));
            factory.SetValue(FrameworkElement.MarginProperty, new Thickness(6, 0, 6, 0));
            factory.SetValue(TextBlock.TextWrappingProperty, TextWrapping.NoWrap);
            factory.SetValue(TextBlock.TextTrimmingProperty, TextTrimming.CharacterEllipsis);

            // A new converter instance is made each time this is called, that is, once per
            // property column created.
            factory.SetBinding(TextBlock.TextProperty, new Binding
                                                           {
                                                               Mode = BindingMode.OneWay,
                                                               Converter = new LocalizedPlayerViewCommonEnumConverter(typeof(ApplicationColumnsEnum))
                                                           });

            if (_toolTipStyle != null)
            {
                factory.SetValue(FrameworkElement.StyleProperty, _toolTipStyle);
            }

            template.VisualTree = factory;
            return template;
        }

        /// <summary>
        /// Used for Connected, LocalDataConnectedStatus and DedicatedDatapipeConnection. It shows
        /// an Image whose Source comes from the column's row property, and it does not apply the
        /// tooltip style.
        /// </summary>
        private DataTemplate GetConnectedColumnImageCellTemplate(ApplicationColumnsEnum column)
        {
            DataTemplate template = new DataTemplate();
            FrameworkElementFactory factory = new FrameworkElementFactory(typeof(System.Windows.Controls.Image));
            factory.SetValue(FrameworkElement.MarginProperty, new Thickness(2, 2, 2, 2));
            // The converter parameter here is the column name as a string, not the enum value used
            // by the text bindings.
            factory.SetBinding(System.Windows.Controls.Image.SourceProperty, new Binding
                                                                              {
                                                                                  Path = new PropertyPath(column.ToString()),
                                                                                  Converter = _connectedConverter,
                                                                                  ConverterParameter = column.ToString(),
                                                                                  Mode = BindingMode.OneWay
                                                                              });
            template.VisualTree = factory;
            return template;
        }

        /// <summary>
        /// Used for UseDataPipeLocalDataInfo, UseSecondaryDataPipeServer,
        /// ScriptTaskExecutionEnabled and DisconnectedIndicator. Its text comes from
        /// _localDataConverter, which sees both the whole row and the column's own value.
        /// </summary>
        private DataTemplate GetLocalDataCellTemplate(ApplicationColumnsEnum column)
        {
            DataTemplate template = new DataTemplate();
            FrameworkElementFactory factory = new FrameworkElementFactory(typeof(TextBlock));
            factory.SetValue(FrameworkElement.MarginProperty, new Thickness(6, 0, 6, 0));
            factory.SetValue(TextBlock.TextWrappingProperty, TextWrapping.NoWrap);
            factory.SetValue(TextBlock.TextTrimmingProperty, TextTrimming.CharacterEllipsis);

            if (_toolTipStyle != null)
            {
                factory.SetValue(FrameworkElement.StyleProperty, _toolTipStyle);
            }

            // No FallbackValue is set, unlike the other multi-bindings, and the parameter is the
            // column name as a string.
            MultiBinding textBinding = new MultiBinding();
            textBinding.Converter = _localDataConverter;
            textBinding.ConverterParameter = column.ToString();
            // The path "." binds the row object itself, so it is always the first value, ahead of
            // the column's property value.
            textBinding.Bindings.Add(new Binding
                                         {
                                             Path = new PropertyPath("."),
                                             Mode = BindingMode.OneWay
                                         });
            textBinding.Bindings.Add(new Binding
                                         {
                                             Path = new PropertyPath(column.ToString()),
                                             Mode = BindingMode.OneWay
                                         });
            factory.SetBinding(TextBlock.TextProperty, textBinding);

            template.VisualTree = factory;
            return template;
        }

        /// <summary>
        /// Same layout as the property header template, but the header object here is a
        /// LocalizedItem and its text comes from PlayerMetadataHeaderConverter.
        /// </summary>
        private DataTemplate GetMetadataColumnHeaderTemplate()
        {
            DataTemplate template = new DataTemplate();
            
            FrameworkElementFactory factory = new FrameworkElementFactory(typeof(TextBlock));
            factory.SetValue(FrameworkElement.MarginProperty, new Thickness(6, 0, 6, 0));
            factory.SetValue(TextBlock.TextWrappingProperty, TextWrapping.NoWrap);
            factory.SetValue(TextBlock.TextTrimmingProperty, TextTrimming.CharacterEllipsis);

            // The binding has no path, so the whole LocalizedItem stored in the column's Header is
            // handed to the converter.
            factory.SetBinding(TextBlock.TextProperty, new Binding
                                                           {
                                                               Mode = BindingMode.OneWay,
                                                               Converter = new PlayerMetadataHeaderConverter()
                                                           });

            if (_toolTipStyle != null)
            {
                factory.SetValue(FrameworkElement.StyleProperty, _toolTipStyle);
            }

            template.VisualTree = factory;
            return template;
        }

        /// <summary>
        /// Searches only one level down. Each direct child named GROUP in any letter case is
        /// scanned for a child whose name attribute equals fieldName, ignoring case, and that
        /// child's format attribute is returned. The first match wins, and no match gives an empty
        /// string.
        /// </summary>
        private string GetMetaDataFormat(XElement xmlData, string fieldName)
        {
            foreach (XElement xmlDataElements in xmlData.Elements())
            {
                // XName.ToString includes any namespace in braces, so a group element in a
                // namespace never matches here.
                if (xmlDataElements.Name.ToString().ToUpper().Equals("GROUP"))
                {
                    foreach (XElement xmlFields in xmlDataElements.Elements())
                    {
                        // Every field element checked before the match needs a name attribute, and
                        // the matching one needs a format attribute. Attribute returns null for a
                        // missing one, and reading Value then throws.
                        if (fieldName.ToLower().Equals(xmlFields.Attribute("name").Value.ToLower()))
                        {
                            return xmlFields.Attribute("format").Value;
                        }
                    }
                }
            }
            return string.Empty;
        }

        /// <summary>
        /// Initial width of a new property column. Some columns get a fixed pixel width, some size
        /// to content (Auto), and some size to their header. For example, Name gets 200 pixels,
        /// CurrentStatus is Auto, WindowState is sized to its header, and any value not listed gets
        /// 75 pixels.
        /// </summary>
        private DataGridLength GetWidthOfColumn(ApplicationColumnsEnum column)
        {
            double width;
            switch (column)
            {
                case ApplicationColumnsEnum.Name:
                case ApplicationColumnsEnum.ClientIdentifier:
                case ApplicationColumnsEnum.LogServer:
                case ApplicationColumnsEnum.DisconnectedIndicator:
                    width = 200;
                    break;
                case ApplicationColumnsEnum.Version:
                    width = 140;
                    break;
                case ApplicationColumnsEnum.Location:
                case ApplicationColumnsEnum.UseDataPipeLocalDataInfo:
                case ApplicationColumnsEnum.SyncParent:
                    width = 280;
                    break;
                case ApplicationColumnsEnum.Computer:
                    width = 120;
                    break;
                case ApplicationColumnsEnum.Connected:
                    width = 90;
                    break;
                case ApplicationColumnsEnum.CurrentAssignment:
                case ApplicationColumnsEnum.CurrentStatus:
                case ApplicationColumnsEnum.CurrentProgress:
                case ApplicationColumnsEnum.PlayerWindowLock:
                case ApplicationColumnsEnum.PlayerMouseCursor:
                case ApplicationColumnsEnum.SyncState:
                case ApplicationColumnsEnum.DedicatedDatapipeConnection:
                case ApplicationColumnsEnum.TransmissionSchedulePath:
                case ApplicationColumnsEnum.PendingTransmission:
                case ApplicationColumnsEnum.PendingAssignment:
                case ApplicationColumnsEnum.SpotContentSchedulePath:
                    // Returns at once, because Auto is not a pixel width that the shared
                    // constructor call at the end could build.
                    return DataGridLength.Auto;
                case ApplicationColumnsEnum.WindowStyle:
                case ApplicationColumnsEnum.WindowState:
                case ApplicationColumnsEnum.Logging:
                case ApplicationColumnsEnum.Monitor:
                case ApplicationColumnsEnum.Top:
                case ApplicationColumnsEnum.Left:
                case ApplicationColumnsEnum.Width:
                case ApplicationColumnsEnum.Height:
                case ApplicationColumnsEnum.RowOffset:
                case ApplicationColumnsEnum.ColumnOffset:
                case ApplicationColumnsEnum.HardDriveTotalSize:
                case ApplicationColumnsEnum.HardDriveFreeSpace:
                case ApplicationColumnsEnum.SyncPort:
                case ApplicationColumnsEnum.SheetOffset:
                case ApplicationColumnsEnum.ScriptTaskExecutionEnabled:
                case ApplicationColumnsEnum.PrimaryDataPipeServerIp:
                case ApplicationColumnsEnum.PrimaryDataPipePort:
                case ApplicationColumnsEnum.UseSecondaryDataPipeServer:
                case ApplicationColumnsEnum.SecondaryDataPipeServerIp:
                case ApplicationColumnsEnum.SecondaryDataPipePort:
                case ApplicationColumnsEnum.LocalDataServerId:
                case ApplicationColumnsEnum.LocalDataConnectedStatus:
                case ApplicationColumnsEnum.SpotContentInterrupt:
                    // These columns take their header's width, so the column width follows the
                    // localized header text when the column is created.
                    return DataGridLength.SizeToHeader;
                default:
                    // Fallback for every enum value without its own case, including any value
                    // added later.
                    width = 75;
                    break;
            }

            return new DataGridLength(width);
        }

        /// <summary>
        /// Creates a TextBlock style based on the TextBlockService style in the dictionary loaded
        /// from the Daltemex.Controls assembly. If that fails, it leaves _toolTipStyle null.
        /// </summary>
        private void LoadToolTipStyleResource()
        {
            // Setting Source loads the dictionary at this point, outside the try block, so a
            // failure to load it propagates out of the constructor.
            ResourceDictionary toolTipDictionary = new ResourceDictionary
                                                   {
                                                       Source = new Uri("/Daltemex.Controls;component/StandardGrid/TextBlockServiceDictionary.xaml", UriKind.RelativeOrAbsolute)
                                                   };
            
            // The ResourceDictionary indexer gives null for a missing key, and as Style gives null
            // for a value of another type. In both cases, the new Style simply has no base.
            try
            {
                _toolTipStyle = new Style(typeof(TextBlock), toolTipDictionary["TextBlockService"] as Style);
            }
            catch (Exception)
            {
                // Templates built after this point check for null and skip the style.
                _toolTipStyle = null;
            }
        }
    }
}
