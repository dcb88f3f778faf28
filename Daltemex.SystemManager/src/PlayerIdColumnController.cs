/*
 * Builds and maintains the columns of a StandardGridControl that lists player ID records, in two
 * kinds: property columns, one per PlayerIdColumnsEnum value and sorted by the row property of
 * that name, and metadata columns, keyed by a LocalizedItem and bound to an indexed Metadata
 * entry. SetupDefaultProperties creates the property columns up front, hides most of them and
 * records their names in DefinedPropertyColumns. The EnableColumn and DisableColumn overloads then
 * show, hide, create or remove columns, and keep EnabledPropertyColumns and the metadata list in
 * step with the grid. Every lookup goes through FindColumn, which matches header names while
 * ignoring case, so callers address columns by name rather than by instance. Cell and header
 * templates are built in code, each sending its value through a converter chosen per column, and
 * most text templates apply the tooltip style loaded in the constructor.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

using Daltemex.Controls;
using Daltemex.Controls.StandardGrid;
using Daltemex.Data;


namespace Daltemex.SystemManager
{
    public sealed class PlayerIdColumnController : IColumnController
    {
        private readonly IsUsedToImageSourceConverter _isUsedConverter;
        /// <summary>
        /// Metadata columns currently enabled, in the order they were enabled;
        /// EnabledMetadataColumns hands out a copy of it.
        /// </summary>
        private readonly List<LocalizedItem> _metadataColumns;
        private readonly MetaDataFriendlyConverter _metaDataFriendlyConverter;
        private readonly MoxieColumnValueConverter _playerColumnValueConverter;
        private readonly PlayerIdLookupColumnConverter _playerIdLookupColumnConverter;
        private readonly PlayerIdUiColumnValueConverter _playerIdUiColumnValueConverter;
        private readonly PlayerIdTasksToStringConverter _playerIdTasksToString;
        /// <summary>
        /// Sort direction per column, keyed by the LocalizedItem passed to SetSortDirection and
        /// compared by that object's own equality, not by the case-insensitive name match that
        /// FindColumn uses.
        /// </summary>
        private readonly Dictionary<object, ListSortDirection?> _sortDescriptions;
        private readonly PlayerIdLocalDataConverter _localDataConverter;
        /// <summary>
        /// Stays null when the dictionary style could not be built; every template that applies it
        /// checks for null first.
        /// </summary>
        private Style _toolTipStyle;
        private readonly Daltemex.Controls.Converters.BooleanToStringConverter _trueFalseColumnValueConverter;

        /// <summary>
        /// Names of all property columns created by SetupDefaultProperties, visible or not;
        /// UpdateColumnCulture uses it to tell property headers from metadata headers.
        /// </summary>
        public List<string> DefinedPropertyColumns { get; private set; }

        public LocalizedItem[] EnabledMetadataColumns
        {
            get
            {
                // Returns a copy, so callers cannot add or remove entries in the controller's own
                // list.
                return _metadataColumns.ToArray();
            }
        }

        /// <summary>
        /// Names of property columns that are currently shown; hidden property columns stay in the
        /// grid but drop out of this list.
        /// </summary>
        public List<string> EnabledPropertyColumns { get; private set; }

        public StandardGridControl Grid { get; private set; }

        private System.Drawing.FontFamily _gridFontFamily = new System.Drawing.FontFamily("Segoe UI");



        /// <summary>
        /// Only creates state: no columns exist until SetupDefaultProperties or an EnableColumn
        /// call adds them. The module reference goes to the lookup converter used by the lookup
        /// cell templates.
        /// </summary>
        public PlayerIdColumnController(StandardGridControl gridControl, Daltemex.Data.LocalBackboneServer localServer, SystemModule moduleRef)
        {
             //initialization
            Grid = gridControl;
            EnabledPropertyColumns = new List<string>();
            DefinedPropertyColumns = new List<string>();
            _metadataColumns = new List<LocalizedItem>();
            _sortDescriptions = new Dictionary<object, ListSortDirection?>();

            //converters and styles
            _playerColumnValueConverter = new MoxieColumnValueConverter();
            _playerIdLookupColumnConverter = new PlayerIdLookupColumnConverter(moduleRef);
            _isUsedConverter = new IsUsedToImageSourceConverter();
            _playerIdUiColumnValueConverter = new PlayerIdUiColumnValueConverter();
            _playerIdTasksToString = new PlayerIdTasksToStringConverter();
            _metaDataFriendlyConverter = new MetaDataFriendlyConverter();
            _trueFalseColumnValueConverter = new Daltemex.Controls.Converters.BooleanToStringConverter();
            _localDataConverter = new PlayerIdLocalDataConverter();
            // Must run before any template is built, since each template copies _toolTipStyle when
            // it is created and does not pick it up later.
            LoadToolTipStyleResource();
            System.Windows.Documents.Typography.SetStylisticSet1(Grid, true); //for line one of character "1"
        }

        /// <summary>
        /// Collapses every column, then removes from the grid each column whose Header is not a
        /// PlayerIdColumnsEnum value. Columns built by CreateColumn carry LocalizedItem headers, so
        /// they fall in the removed set. Both enabled lists are emptied, while
        /// DefinedPropertyColumns keeps its names.
        /// </summary>
        public void DisableAllColumns()
         {
            List<DataGridColumn> columnList = new List<DataGridColumn>();

            foreach (DataGridColumn c in Grid.Columns)
            {
                if (!(c.Header is PlayerIdColumnsEnum))
                {
                    columnList.Add(c);
                }
                c.Visibility = Visibility.Collapsed;
            }

            // Removal happens in a second loop because changing Grid.Columns while the first loop
            // enumerates it would throw.
            foreach (DataGridColumn c in columnList)
            {
                Grid.Columns.Remove(c);
            }

            _metadataColumns.Clear();
            EnabledPropertyColumns.Clear();
        }

        /// <summary>
        /// Hides the column but leaves it in the grid, so a later EnableColumn with the same name
        /// shows it again instead of building a new one. An unknown name does nothing.
        /// </summary>
        public void DisableColumn(string column)
        {
            var dg = FindColumn(column);

            if (dg != null)
            {
                dg.Visibility = Visibility.Collapsed;                
                EnabledPropertyColumns.Remove(column);
            }
        }

        /// <summary>
        /// Unlike the string overload, this removes the column from the grid, so enabling it again
        /// rebuilds the column and its template.
        /// </summary>
        public void DisableColumn(LocalizedItem metadata)
        {
            var dg = FindColumn(metadata);

            if (dg != null)
            {
                // The header object found in the grid replaces the argument, so the list is pruned
                // by the stored name even when the caller's item differs in case.
                metadata = dg.Header as LocalizedItem;                
                dg.Visibility = Visibility.Collapsed;   
                
                // ToList gathers the matches before anything is removed, so _metadataColumns is
                // not modified while it is being enumerated; every entry with the name goes,
                // duplicates included. This comparison is case-sensitive, unlike FindColumn.
                List<LocalizedItem> l = _metadataColumns.Where(
                    i => metadata != null && i.Name.ToString() == metadata.Name.ToString()
                    ).ToList();
                    
                foreach(var v in l)
                {                
                    _metadataColumns.Remove(v);                                    
                }         
                
                Grid.Columns.Remove(dg);
            }
        }

        /// <summary>
        /// Shows an existing column or creates one, and either way adds the name to
        /// EnabledPropertyColumns at most once. Example: EnableColumn("playerid") finds the
        /// PlayerID column, because FindColumn ignores case, but records the string as passed,
        /// "playerid".
        /// </summary>
        public void EnableColumn(string columnString)
        {
            var dg = FindColumn(columnString);

            if (dg != null)
            {
                dg.Visibility = Visibility.Visible;

                if (!EnabledPropertyColumns.Contains(columnString))
                {
                    EnabledPropertyColumns.Add(columnString);
                }
            }
            else
            {
                // A name that matches no enum value yields an AlternativeSysId column through
                // GetColumEnum, while the list still records the name as given.
                dg = CreateColumn(GetColumEnum(columnString));

                Grid.Columns.Add(dg);

                if (!EnabledPropertyColumns.Contains(columnString))
                {
                    EnabledPropertyColumns.Add(columnString);
                }
            }
        }

        /// <summary>
        /// Matches the string against enum member names while ignoring case, e.g. "TOP" gives Top.
        /// With no match it falls back to AlternativeSysId instead of throwing.
        /// </summary>
        private PlayerIdColumnsEnum GetColumEnum(string columnString)
        {
            foreach (PlayerIdColumnsEnum value in Enum.GetValues(typeof(PlayerIdColumnsEnum)))
            {
                if (string.Compare(value.ToString(), columnString, StringComparison.OrdinalIgnoreCase) == 0)
                {
                    return value;
                }
            }
            
            return PlayerIdColumnsEnum.AlternativeSysId;
        }

        /// <summary>
        /// Same show-or-create logic as the string overload, but for metadata columns;
        /// metaDataStorage is read only when a new column has to be built, to pick the cell binding
        /// from the field's format.
        /// </summary>
        public void EnableColumn(LocalizedItem metadata, MetaDataStorage metaDataStorage)
        {
            var dg = FindColumn(metadata);

            if (dg != null)
            {
                dg.Visibility = Visibility.Visible;

                if (!_metadataColumns.Contains(metadata))
                {
                    _metadataColumns.Add(metadata);
                }
            }
            else
            {
                dg = CreateColumn(metadata, metaDataStorage);

                Grid.Columns.Add(dg);

                if (!_metadataColumns.Contains(metadata))
                {
                    _metadataColumns.Add(metadata);
                }
            }
        }      
      
        /// <summary>
        /// Looks the column up through the string overload, using the item's name. The column must
        /// already exist, since the result is used without a null check.
        /// </summary>
        public void SetColumnIndex(LocalizedItem columnId, int index)
        {
            var dg = FindColumn(columnId.Name.ToString());
            dg.DisplayIndex = index;
        }

        public void SetColumnWidth(LocalizedItem columnId, DataGridLength length)
        {
            // The column must already exist; a missing one leaves dg null.
            var dg = FindColumn(columnId);
            dg.Width = length;
        }

        /// <summary>
        /// Must be called only after the column is in Grid.Columns, or the lookup returns null. The
        /// direction is read back from the column before it is stored in _sortDescriptions.
        /// </summary>
        public void SetSortDirection(LocalizedItem columnId, ListSortDirection? sort)
        {
            var dg = FindColumn(columnId);
            dg.SortDirection = sort;

            _sortDescriptions[columnId] = dg.SortDirection;
        }

        /// <summary>
        /// Creates one column per entry of defaultPropertyColumns and records every name in
        /// DefinedPropertyColumns. Nothing is cleared first, so each call appends another full set.
        /// </summary>
        public void SetupDefaultProperties()
        {
            var defaultPropertyColumns = new[]
                        {
                            PlayerIdColumnsEnum.IsUsed, PlayerIdColumnsEnum.PlayerID, PlayerIdColumnsEnum.AssignedPlayerName,
                            PlayerIdColumnsEnum.Assignment, PlayerIdColumnsEnum.RowOffset, PlayerIdColumnsEnum.ColumnOffset,
                            PlayerIdColumnsEnum.SheetOffset, PlayerIdColumnsEnum.MetadataDefinitions, PlayerIdColumnsEnum.WindowState,
                            PlayerIdColumnsEnum.Top, PlayerIdColumnsEnum.Left, PlayerIdColumnsEnum.Width,
                            PlayerIdColumnsEnum.Height, PlayerIdColumnsEnum.WindowStyle,
                            PlayerIdColumnsEnum.WindowLock, PlayerIdColumnsEnum.MouseCursor,
                            PlayerIdColumnsEnum.Logging, PlayerIdColumnsEnum.UseMonitor,
                            PlayerIdColumnsEnum.Computer, PlayerIdColumnsEnum.InstallPath,
                            PlayerIdColumnsEnum.Forest, PlayerIdColumnsEnum.Domain,
                            PlayerIdColumnsEnum.ScriptTaskExecutionEnabled, PlayerIdColumnsEnum.ScriptTasks,
                            PlayerIdColumnsEnum.UseDataPipeLocalData, PlayerIdColumnsEnum.ClientIdentifier,
                            PlayerIdColumnsEnum.PrimaryDataPipeServerIp, PlayerIdColumnsEnum.PrimaryDataPipePort,
                            PlayerIdColumnsEnum.UseSecondaryDataPipeServer, PlayerIdColumnsEnum.SecondaryDataPipeServerIp,
                            PlayerIdColumnsEnum.SecondaryDataPipePort,  PlayerIdColumnsEnum.TransmissionSchedule,
                            PlayerIdColumnsEnum.SpotContentSchedulePath, PlayerIdColumnsEnum.SpotContentInterrupt,
                            PlayerIdColumnsEnum.LogServer, PlayerIdColumnsEnum.DisconnectedIndicator
                        };

            // Property columns listed here start collapsed and are left out of
            // EnabledPropertyColumns. With the two arrays as written, only IsUsed, PlayerID,
            // AssignedPlayerName, Assignment, RowOffset, ColumnOffset, SheetOffset,
            // MetadataDefinitions, Computer and ScriptTasks start visible. PlayerName appears here
            // but not in defaultPropertyColumns, so no column is made for it.
            var initialColumns = new[]
                        {
                        
                            PlayerIdColumnsEnum.PlayerName, PlayerIdColumnsEnum.WindowState,
                            PlayerIdColumnsEnum.Top, PlayerIdColumnsEnum.Left, PlayerIdColumnsEnum.Width,
                            PlayerIdColumnsEnum.Height, PlayerIdColumnsEnum.WindowStyle,
                            PlayerIdColumnsEnum.WindowLock, PlayerIdColumnsEnum.MouseCursor, 
                            PlayerIdColumnsEnum.Logging, PlayerIdColumnsEnum.UseMonitor,PlayerIdColumnsEnum.ScriptTaskExecutionEnabled,
                            PlayerIdColumnsEnum.InstallPath,
                            PlayerIdColumnsEnum.Forest, PlayerIdColumnsEnum.Domain, 
                            PlayerIdColumnsEnum.UseDataPipeLocalData, PlayerIdColumnsEnum.ClientIdentifier,
                            PlayerIdColumnsEnum.PrimaryDataPipeServerIp, PlayerIdColumnsEnum.PrimaryDataPipePort, 
                            PlayerIdColumnsEnum.UseSecondaryDataPipeServer, PlayerIdColumnsEnum.SecondaryDataPipeServerIp,
                            PlayerIdColumnsEnum.SecondaryDataPipePort,
                            PlayerIdColumnsEnum.TransmissionSchedule,
                            PlayerIdColumnsEnum.SpotContentSchedulePath, PlayerIdColumnsEnum.SpotContentInterrupt,
                            PlayerIdColumnsEnum.LogServer, PlayerIdColumnsEnum.DisconnectedIndicator
                        };


            // BeginInit and EndInit bracket the batch of additions, and the finally block makes
            // sure EndInit runs even if building a column throws.
            Grid.BeginInit();

            try
            {
                foreach (var v in defaultPropertyColumns)
                {
                    // add string to property list
                    DefinedPropertyColumns.Add(v.ToString());

                    // Built only to compare names for the sort check below; the column creates its
                    // own header item.
                    var li = new LocalizedItem(v.ToString(), SystemManagerCommon.ResourceLookup.GetResourceString(v.ToString()));

                    var dg = CreateColumn(v);
                    Grid.Columns.Add(dg);

                    // sets the player id column to ascending sort order
                    if (string.Compare(li.Name.ToString(), PlayerIdColumnsEnum.PlayerID.ToString(), StringComparison.OrdinalIgnoreCase) == 0)
                    {
                        // The column was added just above, which SetSortDirection needs because it
                        // finds the column by name in Grid.Columns.
                        SetSortDirection(li, ListSortDirection.Ascending);
                    }

                    if (!initialColumns.Contains(v))
                    {
                        EnabledPropertyColumns.Add(v.ToString());
                    }
                    else
                    {
                        dg.Visibility = Visibility.Collapsed;
                    }
                }
            }
            finally
            {
                Grid.EndInit();
            }
        }
        
        /// <summary>
        /// Re-resolves header text through the resource lookup. Property headers are updated in
        /// place by resetting LocalizedName on the existing LocalizedItem. Metadata columns keep
        /// their Header object, and only _metadataColumns receives the newly looked-up item.
        /// </summary>
        public void UpdateColumnCulture(MetaDataStorage metaDataStorage)
        {
            // The list is cleared first and rebuilt through EnableColumn. EnableColumn also makes
            // every metadata column visible, while property columns that were hidden stay hidden.
            _metadataColumns.Clear();

            foreach (DataGridColumn c in Grid.Columns)
            {
                // Columns whose Header is not a LocalizedItem are skipped.
                LocalizedItem cName = c.Header as LocalizedItem;

                if (cName != null)
                {
                    if (DefinedPropertyColumns.Contains(cName.Name.ToString()))
                    {
                        cName.LocalizedName = SystemManagerCommon.ResourceLookup.GetResourceString(cName.Name.ToString());

                        if (c.Visibility == Visibility.Visible)
                        {
                            // The header's own name is passed, so EnableColumn finds this same
                            // column and only updates EnabledPropertyColumns; nothing is added to
                            // Grid.Columns while the loop enumerates it.
                            EnableColumn(cName.Name.ToString());
                        }
                    }
                    else //meta data colummns
                    {
                        cName = Daltemex.Controls.Localization.LocalizedMetadata.GetLocalizedMetadataFieldItem(cName.Name.ToString());

                        // Makes the column visible and adds the looked-up item to
                        // _metadataColumns; metaDataStorage is used only if no grid column matches
                        // the returned item's name.
                        EnableColumn(cName, metaDataStorage);
                    }
                }

            }
        }

        /// <summary>
        /// Sorting uses the path Folder.UserMetadata[name], while the cell shows
        /// Metadata[name].Value. Example: a field named Genre sorts by Folder.UserMetadata[Genre].
        /// The width starts at the header's width.
        /// </summary>
        private DataGridColumn CreateColumn(
            LocalizedItem metadataFieldName, MetaDataStorage metaDataStorage)
        {
            return new DataGridTemplateColumn
            {
                CellTemplate = GetColumnCellTemplate(metadataFieldName.Name as string, metaDataStorage),
                CanUserResize = true,
                CanUserSort = true,
                CanUserReorder = true,
                SortMemberPath = String.Format("Folder.UserMetadata[{0}]", metadataFieldName.Name),
                Header = metadataFieldName,
                HeaderTemplate = GetMetadataColumnHeaderTemplate(),
                Width = DataGridLength.SizeToHeader
            };
        }

        /// <summary>
        /// Template for the three local-data flag columns. The MultiBinding hands the converter the
        /// whole row item first and the column's property value second, with the column name as
        /// parameter, so the converter sees the entire row as well as the value. No tooltip style
        /// is applied here, unlike the other text templates.
        /// </summary>
        private DataTemplate GetLocalDataCellTemplate(PlayerIdColumnsEnum column)
        {
            var dataTemplate = new DataTemplate();
            var textBlockFactory = new FrameworkElementFactory(typeof(TextBlock));
            // Six units of horizontal padding, no wrapping and an ellipsis when the text is cut:
            // the text layout every TextBlock template in this class uses.
            textBlockFactory.SetValue(FrameworkElement.MarginProperty, new Thickness(6.0, 0.0, 6.0, 0.0));
            textBlockFactory.SetValue(TextBlock.TextWrappingProperty, TextWrapping.NoWrap);
            textBlockFactory.SetValue(TextBlock.TextTrimmingProperty, TextTrimming.CharacterEllipsis);

            MultiBinding textBinding = new MultiBinding();
            textBinding.Converter = _localDataConverter;
            textBinding.ConverterParameter = column.ToString();
            textBinding.Bindings.Add(new Binding() { Path = new PropertyPath("."), Mode = BindingMode.OneWay });
            textBinding.Bindings.Add(new Binding() { Path = new PropertyPath(column.ToString()), Mode = BindingMode.OneWay });

            textBlockFactory.SetBinding(TextBlock.TextProperty, textBinding);            

            dataTemplate.VisualTree = textBlockFactory;

            return dataTemplate;
        }

        /// <summary>
        /// SortMemberPath is the enum name, so sorting uses that raw row property, whatever
        /// converter the cell template applies to the displayed text.
        /// </summary>
        private DataGridColumn CreateColumn(PlayerIdColumnsEnum column)
        {
            return new DataGridTemplateColumn
            {
                CellTemplate = GetColumnCellTemplate(column),
                CanUserResize = true,
                CanUserSort = true,
                CanUserReorder = true,
                SortMemberPath = column.ToString(),
                Width = GetWidthOfColumn(column),
                Header = new LocalizedItem(column.ToString(), SystemManagerCommon.ResourceLookup.GetResourceString(column.ToString())),
                HeaderTemplate = GetColumnHeaderTemplate()
            };
        }

        /// <summary>
        /// Matches by header name while ignoring case and returns the first match or null; columns
        /// whose Header is not a LocalizedItem are never matched.
        /// </summary>
        private DataGridColumn FindColumn(LocalizedItem columnName)
        {
            return Grid.Columns.Select(c => new { column = c, field = c.Header as LocalizedItem })
                .Where(a => a.field != null && string.Compare(a.field.Name.ToString(), columnName.Name.ToString(), StringComparison.OrdinalIgnoreCase) == 0)
                .Select(a => a.column).FirstOrDefault();
        }

        private DataGridColumn FindColumn(string columnName)
        {
            // The name fills both fields only so that the LocalizedItem overload can be reused,
            // and that overload reads Name alone.
            var li = new LocalizedItem(columnName, columnName);

            return FindColumn(li);
        }

        /// <summary>
        /// Chooses the binding from the field's format in the metadata XML: default fields are
        /// searched first, and additional fields only when that search yields an empty string.
        /// </summary>
        private DataTemplate GetColumnCellTemplate(string metadataFieldName, MetaDataStorage metaDataStorage)
        {
            var dataTemplate = new DataTemplate();
            var textBlockFactory = new FrameworkElementFactory(typeof(TextBlock));
            textBlockFactory.SetValue(FrameworkElement.MarginProperty, new Thickness(6.0, 0.0, 6.0, 0.0));
            textBlockFactory.SetValue(TextBlock.TextWrappingProperty, TextWrapping.NoWrap);
            textBlockFactory.SetValue(TextBlock.TextTrimmingProperty, TextTrimming.CharacterEllipsis);

            string format = GetMetaDataFormat(metaDataStorage.DefaultFieldsMetaData, metadataFieldName);
            if (string.IsNullOrEmpty(format))
            {
                format = GetMetaDataFormat(metaDataStorage.AdditionalFieldsMetaData, metadataFieldName);
            }

            // Contains is a case-sensitive ordinal check, so only a format containing "True"
            // switches to the boolean-to-text converter. An unknown field gives an empty format
            // and falls through to the plain binding.
            if (format.Contains("True"))
            {
                textBlockFactory.SetBinding(TextBlock.TextProperty, new Binding()
                {
                    Path = new PropertyPath(string.Format(CultureInfo.InvariantCulture, "Metadata[{0}].Value", metadataFieldName)),
                    Converter = _trueFalseColumnValueConverter,
                    Mode = BindingMode.OneWay
                });
            }
            else
            {
                textBlockFactory.SetBinding(TextBlock.TextProperty, new Binding()
                {
                    Path = new PropertyPath("Metadata[" + metadataFieldName + "].Value"),
                    Mode = BindingMode.OneWay
                });
                
            }

            // Applied after the binding; the local binding on TextProperty takes precedence over
            // any Text setter the style might carry.
            if (_toolTipStyle != null)
            {
                textBlockFactory.SetValue(FrameworkElement.StyleProperty, _toolTipStyle);
            }

            dataTemplate.VisualTree = textBlockFactory;

            return dataTemplate;
        }

        /// <summary>
        /// Checks run in a fixed order: IsUsed gets an image, the five lookup columns and the three
        /// local-data flags get their own templates, and the rest get a TextBlock whose converter
        /// depends on the column.
        /// </summary>
        private DataTemplate GetColumnCellTemplate(PlayerIdColumnsEnum column)
        {
            if (column == PlayerIdColumnsEnum.IsUsed)
            {
                return GetIsUsedColumnImageCellTemplate(column);
            }

            switch(column)
            {
                case PlayerIdColumnsEnum.Forest:
                case PlayerIdColumnsEnum.Domain:                
                case PlayerIdColumnsEnum.Computer:
                case PlayerIdColumnsEnum.InstallPath:
                case PlayerIdColumnsEnum.AssignedPlayerName:
                // Lookup cells bind to the whole row item rather than to one property; see
                // GetPlayerIdLookupCellBinding.
                return GetPlayerIdLookupCellTemplate(column);                
            }

            switch (column)
            {
                case PlayerIdColumnsEnum.UseDataPipeLocalData:
                case PlayerIdColumnsEnum.UseSecondaryDataPipeServer:
                case PlayerIdColumnsEnum.ScriptTaskExecutionEnabled:
                    return GetLocalDataCellTemplate(column);
            }

            var dataTemplate = new DataTemplate();
            var textBlockFactory = new FrameworkElementFactory(typeof(TextBlock));
            textBlockFactory.SetValue(FrameworkElement.MarginProperty, new Thickness(6.0, 0.0, 6.0, 0.0));
            textBlockFactory.SetValue(TextBlock.TextWrappingProperty, TextWrapping.NoWrap);
            textBlockFactory.SetValue(TextBlock.TextTrimmingProperty, TextTrimming.CharacterEllipsis);

            if (_toolTipStyle != null)
            {
                textBlockFactory.SetValue(FrameworkElement.StyleProperty, _toolTipStyle);
            }

            // The literal differs in case from the enum member MetadataDefinitions, and the
            // OrdinalIgnoreCase comparison is what makes it match.
            if (string.Compare(column.ToString(), "MetaDataDefinitions", StringComparison.OrdinalIgnoreCase) == 0)
            {
                textBlockFactory.SetBinding(TextBlock.TextProperty, GetMetaDataColumnCellBinding(column));
            }
            else if ((column == PlayerIdColumnsEnum.WindowState) ||
                     (column == PlayerIdColumnsEnum.WindowStyle) ||
                     (column == PlayerIdColumnsEnum.WindowLock) ||
                     (column == PlayerIdColumnsEnum.Logging) ||
                     (column == PlayerIdColumnsEnum.SpotContentInterrupt) || //has to be in this list for result filtering to return true/false properly
                     (column == PlayerIdColumnsEnum.UseMonitor) ||
                     (column == PlayerIdColumnsEnum.MouseCursor))
            {
                // These columns show text that the UI value converter produces from the property
                // value, with the column name as parameter.
                textBlockFactory.SetBinding(TextBlock.TextProperty, GetPlayerIdUiColumnValueConverterBinding(column));
            }
            else if (column == PlayerIdColumnsEnum.ScriptTasks)
            {
                // ScriptTasks uses the tasks converter, with no converter parameter.
                textBlockFactory.SetBinding(TextBlock.TextProperty, GetPlayerIdScriptTasksValueConverterBinding(column));                
            }
            else
            {
                // Every other column goes through MoxieColumnValueConverter, with its column name
                // as parameter.
                textBlockFactory.SetBinding(TextBlock.TextProperty, GetColumnCellBinding(column));
            }

            dataTemplate.VisualTree = textBlockFactory;

            return dataTemplate;
        }

        /// <summary>
        /// A Binding with no Path binds to the DataContext, which for a column header is the Header
        /// object, the LocalizedItem set in CreateColumn; the resource lookup object acts as the
        /// converter that turns it into text.
        /// </summary>
        private DataTemplate GetColumnHeaderTemplate()
        {
            var dataTemplate = new DataTemplate();
            var textBlockFactory = new FrameworkElementFactory(typeof(TextBlock));
            textBlockFactory.SetValue(FrameworkElement.MarginProperty, new Thickness(6.0, 0.0, 6.0, 0.0));
            textBlockFactory.SetValue(TextBlock.TextWrappingProperty, TextWrapping.NoWrap);
            textBlockFactory.SetValue(TextBlock.TextTrimmingProperty, TextTrimming.CharacterEllipsis);
            textBlockFactory.SetBinding(TextBlock.TextProperty, new Binding
            {               
                Mode = BindingMode.OneWay,
                Converter = SystemManagerCommon.ResourceLookup,
            });

            if (_toolTipStyle != null)
            {
                textBlockFactory.SetValue(FrameworkElement.StyleProperty, _toolTipStyle);
            }

            dataTemplate.VisualTree = textBlockFactory;

            return dataTemplate;
        }

        /// <summary>
        /// IsUsed cells show an image that the converter chooses from the IsUsed property value,
        /// with a two-unit margin on all sides.
        /// </summary>
        private DataTemplate GetIsUsedColumnImageCellTemplate(PlayerIdColumnsEnum column)
        {
            var dataTemplate = new DataTemplate();
            var imageFactory = new FrameworkElementFactory(typeof(Image));
            imageFactory.SetValue(FrameworkElement.MarginProperty, new Thickness(2.0, 2, 2.0, 2));
            imageFactory.SetBinding(Image.SourceProperty, new Binding
            {
                Path = new PropertyPath(column.ToString()),
                Converter = _isUsedConverter,
                ConverterParameter = column.ToString(),
                Mode = BindingMode.OneWay
            });

            dataTemplate.VisualTree = imageFactory;

            return dataTemplate;
        }

        /// <summary>
        /// Used only for the MetadataDefinitions column; the friendly converter receives the
        /// property value and the column name.
        /// </summary>
        private BindingBase GetMetaDataColumnCellBinding(PlayerIdColumnsEnum column)
        {
            return new Binding
            {
                Path = new PropertyPath(column.ToString()),
                Converter = _metaDataFriendlyConverter,
                ConverterParameter = column.ToString(),
                Mode = BindingMode.OneWay
            };
        }

        /// <summary>
        /// Same layout as the property header template, but the header item goes through
        /// PlayerIDMetadataHeaderConverter, with a new instance for each template.
        /// </summary>
        private DataTemplate GetMetadataColumnHeaderTemplate()
        {
            var dataTemplate = new DataTemplate();
            var textBlockFactory = new FrameworkElementFactory(typeof(TextBlock));
            textBlockFactory.SetValue(FrameworkElement.MarginProperty, new Thickness(6.0, 0.0, 6.0, 0.0));
            textBlockFactory.SetValue(TextBlock.TextWrappingProperty, TextWrapping.NoWrap);
            textBlockFactory.SetValue(TextBlock.TextTrimmingProperty, TextTrimming.CharacterEllipsis);
            textBlockFactory.SetBinding(TextBlock.TextProperty, new Binding
            {               
                Mode = BindingMode.OneWay,
                Converter = new PlayerIDMetadataHeaderConverter(),                
            });

            if (_toolTipStyle != null)
            {
                textBlockFactory.SetValue(FrameworkElement.StyleProperty, _toolTipStyle);
            }

            dataTemplate.VisualTree = textBlockFactory;

            return dataTemplate;
        }

        /// <summary>
        /// Scans direct children named group in any letter case; because XName.ToString puts a
        /// namespace in braces before the local name, namespaced elements never match. Inside each
        /// group, the first child whose name attribute equals fieldName, ignoring case, returns its
        /// format attribute. A child without a name or format attribute makes .Value throw. No
        /// match returns string.Empty, which callers test for.
        /// </summary>
        private string GetMetaDataFormat(System.Xml.Linq.XElement xmlData, string fieldName)
        {
            foreach (var group in xmlData.Elements())
            {
                if (group.Name.ToString().ToUpper().Equals("GROUP"))
                {
                    foreach (var attribute in group.Elements())
                    {
                        if (fieldName.ToLower().Equals(attribute.Attribute("name").Value.ToLower()))
                        {
                            return attribute.Attribute("format").Value;
                        }
                    }
                }
            }

            return string.Empty;
        }
        
        /// <summary>
        /// No Path, so the converter receives the entire row item plus the column name as
        /// parameter.
        /// </summary>
        private BindingBase GetPlayerIdLookupCellBinding(PlayerIdColumnsEnum column)
        {
            return new Binding
                        {
                            Converter = _playerIdLookupColumnConverter,
                            ConverterParameter = column.ToString(),
                            Mode = BindingMode.OneWay
                        };
        }

        private DataTemplate GetPlayerIdLookupCellTemplate(PlayerIdColumnsEnum column)
        {
            var dataTemplate = new DataTemplate();
            var textBlockFactory = new FrameworkElementFactory(typeof(TextBlock));
            textBlockFactory.SetValue(FrameworkElement.MarginProperty, new Thickness(6.0, 0.0, 6.0, 0.0));
            textBlockFactory.SetValue(TextBlock.TextWrappingProperty, TextWrapping.NoWrap);
            textBlockFactory.SetValue(TextBlock.TextTrimmingProperty, TextTrimming.CharacterEllipsis);

            if (_toolTipStyle != null)
            {
                textBlockFactory.SetValue(FrameworkElement.StyleProperty, _toolTipStyle);
            }

            textBlockFactory.SetBinding(TextBlock.TextProperty, GetPlayerIdLookupCellBinding(column));

            dataTemplate.VisualTree = textBlockFactory;

            return dataTemplate;
        }
        
        private BindingBase GetPlayerIdUiColumnValueConverterBinding(PlayerIdColumnsEnum column)
        {
            return new Binding
                        {
                            Path = new PropertyPath(column.ToString()),
                            Converter = _playerIdUiColumnValueConverter,
                            ConverterParameter = column.ToString(),
                            Mode = BindingMode.OneWay
                        };
        }
        
        private BindingBase GetPlayerIdScriptTasksValueConverterBinding(PlayerIdColumnsEnum column)
        {
            return new Binding
            {
                Path = new PropertyPath(column.ToString()),
                Converter = _playerIdTasksToString,                  
                Mode = BindingMode.OneWay
            };
        }

        private BindingBase GetColumnCellBinding(PlayerIdColumnsEnum column)
        {
            return new Binding
            {
                Path = new PropertyPath(column.ToString()),
                Converter = _playerColumnValueConverter,
                ConverterParameter = column.ToString(),
                Mode = BindingMode.OneWay
            };
        }

        /// <summary>
        /// Fixed widths in device-independent units for some columns, e.g. InstallPath gets 450 and
        /// both name columns get 200; every other column sizes automatically.
        /// </summary>
        private static DataGridLength GetWidthOfColumn(PlayerIdColumnsEnum column)
        {
            switch (column)
            {
                case PlayerIdColumnsEnum.IsUsed:
                    return new DataGridLength(70);
                case PlayerIdColumnsEnum.PlayerID:
                    return new DataGridLength(95);
                case PlayerIdColumnsEnum.MetadataDefinitions:
                    return new DataGridLength(250);
                case PlayerIdColumnsEnum.Assignment:
                case PlayerIdColumnsEnum.TransmissionSchedule:
                    return new DataGridLength(350);
                case PlayerIdColumnsEnum.PlayerName:
                case PlayerIdColumnsEnum.AssignedPlayerName:
                    return new DataGridLength(200);
                case PlayerIdColumnsEnum.Computer:
                    return new DataGridLength(150);
                case PlayerIdColumnsEnum.InstallPath:
                    return new DataGridLength(450);
                default:
                    return DataGridLength.Auto;
            }
        }

        
        /// <summary>
        /// Builds a new Style based on the dictionary's TextBlockService entry. If that key is
        /// missing, the as-cast yields null and the Style is created with no base instead of
        /// failing. Setting Source loads the dictionary in the initializer, before the try block.
        /// </summary>
        private void LoadToolTipStyleResource()
        {
            var ttStyleRes = new ResourceDictionary
            {
                Source = new Uri(@"/Daltemex.Controls;component/StandardGrid/TextBlockServiceDictionary.xaml", UriKind.RelativeOrAbsolute)
            };

            try
            {
                _toolTipStyle = new Style(typeof(TextBlock), ttStyleRes["TextBlockService"] as Style);
            }
            catch (Exception)
            {
                // A null style means templates are built without it; each template that applies
                // the style checks for null.
                _toolTipStyle = null;
            }
        }
    }
}
