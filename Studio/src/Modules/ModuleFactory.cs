using System;
using System.Collections.ObjectModel;
using System.Reflection;
using System.Windows;
using Daltemex.Module;
using Daltemex.Studio.Options;
using Daltemex.Studio.SimplifiedUi;

namespace Daltemex.Studio.Modules
{
    /// <summary>
    /// Provides a factory for creating studio modules.
    /// </summary>
    public static class ModuleFactory
    {

        /// <summary>
        /// Shared by every module; SetupModule recomputes button visibility on these two lists each
        /// time a module is accepted.
        /// </summary>
        private static ObservableCollection<ModuleItem> _newItemsSource = new NewPageTemplate();

        private static ObservableCollection<ModuleItem> _viewItemsSource = new ViewPageTemplate();

        /// <summary>
        /// Gets the page source used for the backstage New page template.
        /// </summary>
        public static ObservableCollection<ModuleItem> NewItemPageSource
        {
            get { return _newItemsSource; }
        }

        /// <summary>
        /// Gets the page source used for the backstage View page template.
        /// </summary>
        public static ObservableCollection<ModuleItem> ViewItemPageSource
        {
            get { return _viewItemsSource; }
        }

        /// <summary>
        /// Creates a new studio add-in.
        /// </summary>
        /// <param name="addIn">An add-in</param>
        /// <returns>A StudioAddIn</returns>
        public static ModuleAddIn NewStudioAddIn(AddInBase addIn)
        {
            return new ModuleAddIn(addIn);
        }

        /// <summary>
        /// Creates a new studio host.
        /// </summary>
        /// <param name="addIn">An add-in</param>
        /// <returns>A StudioHost</returns>
        public static StudioHost NewStudioHost(AddInBase addIn)
        {
            // The host is tied to whatever window is the main window at the moment the module is
            // set up.
            return new StudioHost(addIn) { ApplicationMainForm = Application.Current.MainWindow };
        }

        /// <summary>
        /// Creates a new studio properties.
        /// </summary>
        /// <param name="addIn">An add-in</param>
        /// <returns>A StudioProperties</returns>
        public static ModuleProperties NewStudioProperties(AddInBase addIn)
        {
            // All three strings start empty; the module's Init and SetupModule fill in name,
            // version and path afterwards.
            return new ModuleProperties(string.Empty, string.Empty, string.Empty);
        }

        /// <summary>
        /// Sets the visibility of backstage buttons based on a string that contains
        /// a comma separated list of modules that button should be visible for.
        /// </summary>
        /// <param name="buttons">The buttons.</param>
        /// <returns>An observable collection of module items that are visible</returns>
        public static ObservableCollection<ModuleItem> SetButtonVisibility(ObservableCollection<ModuleItem> buttons)
        {
            // Buttons with no module list are left with whatever visibility they already had.
            foreach (ModuleItem button in buttons)
            {
                if (string.IsNullOrEmpty(button.Module) == false)
                {
                    button.ButtonVisibility = ModuleItem.ModuleVisibility(button.Module);
                }
            }
            // The same collection is returned, changed in place, so callers may ignore the result.
            return buttons;
        }

        /// <summary>
        /// Sets up a studio module add-in.
        /// </summary>
        /// <param name="addIn">A Module add-in to setup</param>
        public static void SetupModule(ModuleAddIn addIn)
        {
            // assign the properties and studio host
            addIn.ModuleProperties = NewStudioProperties(addIn.AddIn);
            // Properties and host must be assigned before Init, because Init lets the module fill
            // in its own properties.
            addIn.StudioHost = NewStudioHost(addIn.AddIn);
            Version version = App.GetVersion(addIn.Assembly);
            addIn.ModuleProperties.Version = App.VersionToString(version);
            addIn.ModuleProperties.FullVersion = App.FullVersionFormatted(version);
            // call the studio module init, which allows
            // the module to setup its internal properties
            addIn.Init();
            // after init, assign the module name as text
            addIn.ModuleProperties.ModuleName = addIn.ModuleProperties.Name;
            // Name is only known after Init, so the display text is copied here and not earlier.
            addIn.ModuleProperties.Text = addIn.ModuleProperties.Name;
            // Falls back to the entry assembly when the add-in reports no assembly of its own.
            Assembly addInAssembly = addIn.Assembly ?? Assembly.GetEntryAssembly();
            addIn.ModuleProperties.Path = addInAssembly.ManifestModule.FullyQualifiedName;
            // ItemName is a unique resource key. The directory name that the assembly resides in.
            addIn.ModuleProperties.ItemName = System.IO.Directory.GetParent(addInAssembly.Location).Name;
            // connect general module events to the mainform
            addIn.ModuleProperties.PreActivated += App.MainForm.ModuleProperties_PreActivated;
            // These handlers are attached even when the module is then rejected by IsUserAvailable
            // below.
            addIn.ModuleProperties.PreLoaded += App.MainForm.ModuleProperties_PreLoaded;
            addIn.ModuleProperties.PreGotFocus += App.MainForm.ModuleProperties_PreGotFocus;
            addIn.ModuleProperties.PostLostFocus += App.MainForm.ModuleProperties_PostLostFocus;
            addIn.ModuleProperties.PostDeactivated += App.MainForm.ModuleProperties_PostDeactivated;
            addIn.ModuleProperties.PostUnloaded += App.MainForm.ModuleProperties_PostUnloaded;
            // add the module properties to the factory
            if (IsUserAvailable(addIn.ModuleProperties))
            {
                // Only modules passing IsUserAvailable are registered and shown; rejected ones are
                // set up but never listed.
                ModuleManager.ModuleProperties.Add(addIn.ModuleProperties);
                StudioModuleSuccessfully(addIn.ModuleProperties.Name);
                // Visibility is recomputed after every added module, since a button's module list
                // may name the one just added.
                CheckBackstageButtonVisiblilty();
            }
        }

        private static void CheckBackstageButtonVisiblilty()
        {
            SetButtonVisibility(_newItemsSource);
            SetButtonVisibility(_viewItemsSource);
        }

        /// <summary>
        /// A module with no code is always available; a service module, whose first ';' field is
        /// "SERVICE" (case-sensitive: "SERVICE;x" is one, "service;x" is not), needs ShowServices
        /// on; any other code is available.
        /// </summary>
        private static bool IsUserAvailable(ModuleProperties studioProperties)
        {
            if (string.IsNullOrEmpty(studioProperties.Code)) return true;
            if (ModuleManager.ShowServices) return true;
            string[] codes = studioProperties.Code.Split(';');
            return codes[0] != "SERVICE";
        }

        private static void StudioModuleSuccessfully(
            string moduleName)
        {
            // The page model may be absent, for example before the simplified UI exists; nothing
            // is shown then.
            StudioPageViewModel model = App.GetStudioPageModel();
            ObservableCollection<ImageButtonWithCaption> buttons = model?.SimplifiedUiButtons;
            if (buttons == null) return;
            foreach (ImageButtonWithCaption button in buttons)
            {
                // Names match ignoring case, and only the first matching button is made visible.
                if (string.Compare(button.ModuleName, moduleName, StringComparison.OrdinalIgnoreCase) != 0) continue;
                button.IsVisible = true;
                button.Visibility = Visibility.Visible;
                break;
            }
        }
    }
}
