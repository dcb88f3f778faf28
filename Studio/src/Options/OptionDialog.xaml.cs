/*
 * Hosts the options dialog, where each entry in the left-hand list is mapped to an IOptionsPage.
 * Selecting an entry makes that page's PageProperties the data context of the content border. The
 * constructor registers the Studio, Connections and Modules pages, and LoadModuleItems then
 * appends one entry per loaded module. Callers choose the starting page with OptionsModule or
 * OptionsPage. OK applies every registered page and Cancel cancels every registered page before
 * the window closes, and Result reports which of the two ran.
 */
using System;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Daltemex.Module;
using Daltemex.Moxie.ImageResources;

namespace Daltemex.Studio.Options
{
    public partial class OptionDialog
    {
        /// <summary>
        /// Fallback icon given to any page that has none of its own; the constructor loads it
        /// before any page is added.
        /// </summary>
        [SuppressMessage("Microsoft.Usage", "CA2213:DisposableFieldsShouldBeDisposed", MessageId = "_defaultIcon")]
        private readonly System.Windows.Media.Imaging.BitmapImage _defaultIcon;
        /// <summary>
        /// Maps each list entry to its page; the controls themselves are the keys, so each
        /// ListViewItem or named control gets its own entry.
        /// </summary>
        private readonly System.Collections.Generic.Dictionary<Control, IOptionsPage> _pages;
        /// <summary>
        /// Set true by OK and false by Cancel; stays false if the window is closed any other way.
        /// </summary>
        private bool _result;

        public OptionDialog()
        {
            InitializeComponent();
            // Must run before the AddPage calls below, because AddPage hands this icon to any page
            // that lacks one.
            _defaultIcon = ImageDpiHelper.GetImageResourse("Common/ModuleImages/Studio_Medium");

            var optionsStudio = new OptionsStudio();
            var optionsConnections = new OptionsConnections();
            var optionsModule = new OptionsModule();

            _pages = new System.Collections.Generic.Dictionary<Control, IOptionsPage>();
            AddPage(_Studio, optionsStudio);
            AddPage(_Connections, optionsConnections);
            AddPage(_Modules, optionsModule);
        }

        public void LoadModuleItems()
        {
            var props = Profile.Current.ModuleProperties;
            // Modules are ordered by localized name, falling back to the plain name, so the
            // entries read alphabetically in the current language.
            foreach (var moduleProperties in props.OrderBy(m => ModuleProperties.GetLocalizedModuleName(m, m.Name)))
            {
                // Skips modules that are not loaded, and skips the Studio module's own properties.
                if (moduleProperties.IsLoaded && moduleProperties != App.ModuleManager.StudioModuleProperties)
                {
                    var listViewItem = new ListViewItem();
                    listViewItem.Style = (System.Windows.Style)FindResource("TELVIDORListViewItemStyle");
                    listViewItem.Content = ModuleProperties.GetLocalizedModuleName(moduleProperties, moduleProperties.Name);
                    listViewItem.Margin = new Thickness(10, 0, 0, 0);
                    _ListView.Items.Add(listViewItem);
                    // Each entry gets a freshly built module page, and the new ListViewItem
                    // instance becomes its dictionary key.
                    AddPage(listViewItem, NewPage(moduleProperties));
                }
            }
        }

        public void OptionsModule(string moduleName)
        {
            // Stays at the first entry when the name is empty or matches nothing.
            var selectedItemIndex = 0;
            if (!string.IsNullOrEmpty(moduleName))
            {
                foreach (ListViewItem item in _ListView.Items)
                {
                    // The comparison ignores case by lowercasing both sides; the loop does not
                    // stop at the first match, so if two entries share the same text the later one
                    // wins.
                    if (item.Content != null && item.Content.ToString().ToLower() == moduleName.ToLower())
                    {
                        selectedItemIndex = _ListView.Items.IndexOf(item);
                    }
                }
            }

            _ListView.SelectedIndex = selectedItemIndex;
            // SelectItem is also called directly so the page shows even when the index already had
            // this value, because setting the same index raises no SelectionChanged.
            SelectItem(_ListView.Items[selectedItemIndex] as Control);
        }

        public void OptionsPage(OptionPages optionPage)
        {
            var selectedItemIndex = 0;

            switch (optionPage)
            {
                case OptionPages.Studio:
                    selectedItemIndex = 0;
                    break;
                case OptionPages.Connections:
                    selectedItemIndex = 1;
                    break;
                case OptionPages.Customize:
                    // The last three pages are counted from the end, so with 10 entries Customize
                    // is at 7, Trust at 8 and Resources at 9; those entries must stay the final
                    // three, in this order.
                    selectedItemIndex = _ListView.Items.Count - 3;
                    break;
                case OptionPages.Trust:
                    selectedItemIndex = _ListView.Items.Count - 2;
                    break;
                case OptionPages.Resources:
                    selectedItemIndex = _ListView.Items.Count - 1;
                    break;
            }

            _ListView.SelectedIndex = selectedItemIndex;
            SelectItem(_ListView.Items[selectedItemIndex] as Control);
        }

        public bool Result()
        {
            return _result;
        }

        protected override void OnClosing(CancelEventArgs e)
        {
            base.OnClosing(e);
            // Passing null clears the content border's data context as the window closes.
            SelectItem(null);
        }

        private void AddPage(Control listViewItem, IOptionsPage page)
        {
            if (page.PageProperties.Icon == null)
            {
                page.PageProperties.Icon = _defaultIcon;
            }
            // Dictionary.Add throws if the same control is registered twice.
            _pages.Add(listViewItem, page);
        }

        private void CancelHandler(object sender, EventArgs e)
        {
            _result = false;
            DoOptionPageAction(OptionsPageAction.Cancel);
            Close();
        }

        private void DoOptionPageAction(OptionsPageAction action)
        {
            // Acts on every registered page, including the module pages added by LoadModuleItems.
            foreach (var keyValuePair in _pages)
            {
                switch (action)
                {
                    case OptionsPageAction.Apply:
                        keyValuePair.Value.PageProperties.Apply();
                        break;
                    case OptionsPageAction.Cancel:
                        keyValuePair.Value.PageProperties.Cancel();
                        break;
                    case OptionsPageAction.Show:
                        keyValuePair.Value.PageProperties.Show();
                        break;
                }
            }
        }

        private IOptionsPage NewPage(ModuleProperties moduleProperties)
        {
            var optionsModulePage = new OptionsModulePage();
            // Without module properties the page is returned with no icon, title or content;
            // AddPage later gives it the default icon.
            if (moduleProperties == null)
            {
                return optionsModulePage;
            }

            optionsModulePage.ModuleProperties = moduleProperties;
            optionsModulePage.PageProperties.Icon = moduleProperties.LargeIcon;
            // The title falls back to the module's plain name when the localized name is null or
            // empty.
            optionsModulePage.PageProperties.Title = !string.IsNullOrEmpty(moduleProperties.ModuleNameLocalized) ? moduleProperties.ModuleNameLocalized : moduleProperties.Name;

            if (moduleProperties.OptionsContent != null)
            {
                optionsModulePage.PageProperties.PageContent = moduleProperties.OptionsContent;
            }
            else
            {
                // Modules that supply no options content get a NoOptions placeholder instead.
                optionsModulePage.PageProperties.PageContent = new NoOptions();
            }
            return optionsModulePage;
        }

        private void OKHandler(object sender, EventArgs e)
        {
            _result = true;
            DoOptionPageAction(OptionsPageAction.Apply);
            Close();
        }

        private void SelectItem(Control control)
        {
            // The data context is cleared first, so a null or unregistered control leaves the
            // content area empty rather than still showing the previous page.
            _ContentBorder.DataContext = null;
            IOptionsPage page = null;
            
            if (control != null && _pages.TryGetValue(control, out page))
            {
                // Show is called on every selection, not only the first one.
                page.PageProperties.Show();
                _ContentBorder.DataContext = page.PageProperties;
            }
        }

        private void SelectionChangedHandler(object sender, SelectionChangedEventArgs e)
        {
            // Only changes that add exactly one entry are handled; a change that only deselects
            // adds nothing, so the current page stays in place.
            if (e.AddedItems.Count == 1)
            {
                var control = e.AddedItems[0] as Control;
                if (control != null)
                {
                    SelectItem(control);
                }
            }
        }
    }
}
