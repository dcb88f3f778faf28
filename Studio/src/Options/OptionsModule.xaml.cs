/*
 * Builds the Modules options page: the constructor describes the page through PageProperties and
 * shows a name-sorted list of profile modules, leaving out the Studio module and any module whose
 * name contains "loading".
 */
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Controls;
using System.Windows.Data;

namespace Daltemex.Studio.Options
{
    /// <summary>
    /// Interaction logic for OptionsModule.xaml
    /// </summary>
    public partial class OptionsModule : UserControl, IOptionsPage
    {
        public OptionsPagePropertiesBase PageProperties { get; set; }
        /// <summary>
        /// Initializes a new instance of the <see cref="OptionsModule"/> class.
        /// </summary>
        public OptionsModule()
        {
            InitializeComponent();
            PageProperties = new OptionsPagePropertiesBase();
            PageProperties.OptionsPage = OptionPages.Module;
            PageProperties.Title = Properties.Resources.Modules;
            // PageProperties carries this control as the page content, so the options host gets
            // the page and its title from one object.
            PageProperties.PageContent = this;

            var col = new Collection<ModuleProperties>();
            foreach (ModuleProperties module in Profile.Current.ModuleProperties.OrderBy(m => m.ModuleName))
            {
                // ToLower makes the "loading" match ignore case.
                if(module.ModuleName != App.ModuleManager.StudioModuleProperties.ModuleName && !module.ModuleName.ToLower().Contains("loading"))
                    col.Add(module);
            }
            var view = new ListCollectionView(col);
            _ModuleItemView.ItemsSource = view;
        }
    }
}
