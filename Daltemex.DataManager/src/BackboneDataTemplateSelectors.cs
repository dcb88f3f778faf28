/*
 * Chooses WPF data templates for data folders, items and related objects shown in a navigation
 * bar, a detail panel and breadcrumb drop-downs. The navigation-bar and breadcrumb selectors pick
 * templates from the shared module resource dictionary. The detail-panel selector picks among
 * template properties assigned to it, records its choice in SelectedTemplate, and raises
 * TemplateChanged each time it picks one of them.
 */
using System;
using System.Windows.Controls;
using System.Windows;
using Daltemex.Controls;
using Daltemex.Data;

namespace Daltemex.DataManager
{
    public class NavBarCustomTemplateSelector : DataTemplateSelector
    {
        /// <summary>
        /// Folders and items get the folder template only when the container is a FrameworkElement;
        /// otherwise they get the base result. Every other item, null included, gets the cell
        /// notation template regardless of container.
        /// </summary>
        public override DataTemplate SelectTemplate(object item, DependencyObject container)
        {
            if (item is BackboneDataFolder || item is BackboneDataItem)
            {
                FrameworkElement elem = container as FrameworkElement;
                if (elem != null)
                {
                    return ((DataTemplate)ModuleResources.Dictionary["hFolders"]);
                }
            }
            else
            {
                return ((DataTemplate)ModuleResources.Dictionary["cellNotation"]);
            }
            return base.SelectTemplate(item, container);
        }
    }

    public sealed class DMPanelContentTemplateSelector : DataTemplateSelector
    {
        private DetailPanelView _SwitchViewTemplate;

        public DataTemplate GridTemplate
        {
            get;
            set;
        }
        public DataTemplate SheetTemplate
        {
            get;
            set;
        }
        public DataTemplate XmlViewerTemplate
        {
            get;
            set;
        }
        public DataTemplate ThumbnailTemplate
        {
            get;
            set;
        }
        public DataTemplate DefaultTemplate
        {
            get;
            set;
        }
        public DataTemplate SelectedTemplate
        {
            get;
            private set;
        }
        /// <summary>
        /// Signals to the template selector that we want the next selected template to be the specified enum type.
        /// </summary>
        public void SwitchViewTemplate(DetailPanelView newTemplate)
        {
            _SwitchViewTemplate = newTemplate;
        }
        #region Event(s)
        /// <summary>
        /// The TemplateChanged event. This event is raised when the template (for display
        /// purposes) changes.
        /// </summary>
        public event EventHandler TemplateChanged;

        /// <summary>
        /// Raises the <see cref="TemplateChanged"/> event.
        /// </summary>
        private void OnTemplateChanged()
        {
            // Copying the delegate to a local first means that a handler removed between the null
            // check and the call cannot cause a null invocation.
            EventHandler evt = this.TemplateChanged;
            EventArgs args = new EventArgs();

            if (null != evt)
                evt(this, args);
        }
        #endregion

        /// <summary>
        /// Tests run in a fixed order and the first match wins: a data-sheet type, then a DataList,
        /// then the Extension metadata of an item. Each match stores its template in
        /// SelectedTemplate and raises TemplateChanged before returning it.
        /// </summary>
        public override DataTemplate SelectTemplate(object item, DependencyObject container)
        {
            if (item is BackboneData && (item as BackboneData).DataType == BackboneDataType.DataSheetDataType)
            {
                SelectedTemplate = SheetTemplate;
                OnTemplateChanged();
                return SelectedTemplate;
            }
            else if (item is DataList)
            {
                SelectedTemplate = GridTemplate;
                OnTemplateChanged();
                return SelectedTemplate;
            }
            else if (item != null && item is BackboneDataItem)
            {
                BackboneDataItem dItem = item as BackboneDataItem;
                if (dItem.SystemMetadata.ContainsKey("Extension"))
                {
                    MetaDataField mdf = dItem.SystemMetadata["Extension"];
                    var ext = mdf.Value.ToString();

                    // This comparison is ordinal and case-sensitive, so an extension of "Layout"
                    // does not match here. The txt, xml, log and html checks below ignore case,
                    // while "play" and "sched" are also case-sensitive.
                    if (!String.IsNullOrEmpty(ext)
                        && ext == "layout")
                    {
                        SelectedTemplate = ThumbnailTemplate;
                        OnTemplateChanged();
                        return ThumbnailTemplate;
                    }
                    else if (!String.IsNullOrEmpty(ext)
                        && (ext == "play" || ext == "sched" || dItem.DataType == BackboneDataType.ScriptDataType ||
                            dItem.DataType == BackboneDataType.MapDataType || dItem.DataType == BackboneDataType.DataConverterDataType ||
                            ext.Equals("txt", StringComparison.OrdinalIgnoreCase)|| ext.Equals("xml", StringComparison.OrdinalIgnoreCase) || ext.Equals("log", StringComparison.OrdinalIgnoreCase) || ext.Equals("html", StringComparison.OrdinalIgnoreCase)))
                    {
                        SelectedTemplate = XmlViewerTemplate;
                        OnTemplateChanged();
                        return SelectedTemplate;
                    }
                    else if (DataUtil.IsMultiMediaContent(dItem))
                    {
                        SelectedTemplate = ThumbnailTemplate;
                        OnTemplateChanged();
                        return SelectedTemplate;
                    }
                }
            }

            // When no default template is set, the base result is returned; SelectedTemplate keeps
            // its previous value and no event is raised.
            if (DefaultTemplate != null)
            {
                SelectedTemplate = DefaultTemplate;
                OnTemplateChanged();
                return DefaultTemplate;
            }
            return base.SelectTemplate(item, container);
        }
    }

    public class BreadcrumbDropDownItemTemplateSelector : DataTemplateSelector
    {
        /// <summary>
        /// Follows the navigation-bar rule for folders and items, but any other item, or a
        /// container that is not a FrameworkElement, gets the base result.
        /// </summary>
        public override DataTemplate SelectTemplate(object item, DependencyObject container)
        {
            if (item is BackboneDataFolder || item is BackboneDataItem)
            {
                FrameworkElement elem = container as FrameworkElement;
                if (elem != null)
                {
                    return ((DataTemplate)ModuleResources.Dictionary["BreadcrumbDefaultDropDownItemTemplate"]);
                }
            }
            return base.SelectTemplate(item, container);
        }
    }
}
