/*
 * Hosts one module's options inside the options dialog. The constructor creates page properties
 * tagged as a module page and routes their Apply, Cancel and Show events to the module held in
 * ModuleProperties, which must be assigned before any of those events fire.
 */
using System.Windows;
using System.Windows.Controls;
using Daltemex.Studio.Modules;

namespace Daltemex.Studio.Options
{

    /// <summary>
    /// A class for a module page in the options.
    /// </summary>
    public partial class OptionsModulePage : UserControl, IOptionsPage
    {

        public OptionsPagePropertiesBase PageProperties { get; set; }

        private void PageProperties_OnApply(object sender, System.EventArgs e)
        {
            ModuleProperties.DoApplyOptions();
        }


        private void PageProperties_OnCancel(object sender, System.EventArgs e)
        {
            ModuleProperties.DoCancelOptions();
        }

        private void PageProperties_OnShow(object sender, System.EventArgs e)
        {
            // The module is activated before it is asked for options; its own content is shown
            // only if it is active afterwards and supplied content, otherwise a NoOptions
            // placeholder fills the page.
            ModuleManager.ModuleActivate(ModuleProperties);
            ModuleProperties.DoShowOptions();
            if (ModuleProperties.IsActive && ModuleProperties.OptionsContent != null)
            {
                PageProperties.PageContent = ModuleProperties.OptionsContent;
            }
            else
            {
                PageProperties.PageContent = new NoOptions();
            }
            
        }

        public ModuleProperties ModuleProperties { get; set; }

        public OptionsModulePage()
        {
            InitializeComponent();
            PageProperties = new OptionsPagePropertiesBase();
            PageProperties.OptionsPage = OptionPages.Module;
            PageProperties.OnApply += PageProperties_OnApply;
            PageProperties.OnCancel += PageProperties_OnCancel;
            PageProperties.OnShow += PageProperties_OnShow;
        }

    }
}
