using System;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Windows.Controls;
using System.Windows.Threading;
using Daltemex.Module;
using Daltemex.Module.Services;
using Daltemex.Studio.Modules;

namespace Daltemex.Studio
{
    /// <summary>
    /// The ModuleManager provides an easy interface to talk to all the modules within that system
    /// </summary>
    public class ModuleManager
    {
    // ReSharper disable InconsistentNaming
        /// <summary>
        /// Internal Text used to find all add in classes in a given dll
        /// </summary>
        private const string IModule = "IModule";
        /// <summary>
        /// File extension pattern to enable installation and identification of module files
        /// </summary>
        private const string ModuleDllFilter = "*.module.dll";
        /// <summary>
        /// File extension pattern to enable installation and identification of module files
        /// </summary>
        private const string ModuleFilter = "*.module";
        /// <summary>
        /// The name of the subfolder where modules get downloaded for use.
        /// </summary>
        private const string StudioModulesFolder = "\\Studio\\Modules";
        /// <summary>
        /// The directory where the modules are cached.
        /// </summary>
        public static readonly string ModuleDownloadPath;

    // ReSharper restore InconsistentNaming

        /// <summary>
        /// Daltemex Module Names used to prevent system harm.
        /// </summary>
        public static readonly string DaltemexModule;

        /// <summary>
        /// Daltemex Module File used to prevent system harm.
        /// </summary>
        public static readonly string DaltemexModuleFile;

        /// <summary>
        /// Used while in debug mode to allow for usage revisiting before release.
        /// </summary>
        public static bool ShowServices = false;

        private ulong _SyncCount;

        private DispatcherTimer _SyncTimer;

        #region Properties (6)
        /// <summary>
        /// Gets a collection of favorites.
        /// Intended for preserving between settings pages.
        /// </summary>
        public Collection<string> Favorites { get; set; }

        /// <summary>
        /// What directory are the modules being loaded from
        /// </summary>
        /// <value>
        /// <c>DownloadModules</c> - Download Path
        /// <c>Regular</c> - Regular
        /// </value>
        public static string GetModuleLoadPath
        {
            get
            {
                if (App.DownloadModules)
                {
                    return ModuleDownloadPath;
                }
                return App.ApplicationDirectory;
            }
        }

        /// <summary>
        /// Gets or sets whether the ModuleManager is selecting a module
        /// </summary>
        public bool IsSelectingModule { get; set; }
        /// <summary>
        /// Property used to store the language type Added in 1.6.8.79
        /// </summary>
        public string Language { get; set; }
        /// <summary>
        /// Since <see cref="ModuleProperties"/> is not a window
        /// this allows the static reference that is what is serialized.
        /// </summary>
        public static Collection<ModuleProperties> ModuleProperties
        {
            get
            {
                return Profile.Current.ModuleProperties;
            }
        }

        /// <summary>
        /// Gets the studio module properties.
        /// </summary>
        public ModuleProperties StudioModuleProperties
        {
            get
            {
                foreach (ModuleProperties moduleProperties in ModuleProperties)
                {
                    if (moduleProperties.Name == "Studio")
                    {
                        return moduleProperties;
                    }
                }
                return null;
            }
        }
        #endregion Properties
        #region Constructors (1)

        /// <summary>
        /// Initializes static members of the <see cref="ModuleManager" /> class.
        /// </summary>
        static ModuleManager()
        {
            // The core module assembly is named here so LoadModuleFile can refuse to load it a
            // second time as a plug-in.
            var assembly = typeof(AddInBase).Assembly;
            DaltemexModule = assembly.GetName().Name;
            // Location is empty for assemblies loaded from a byte array, so a fixed file name is
            // used; the comparison in LoadModuleFile then still has a name to match.
            DaltemexModuleFile = (String.IsNullOrEmpty(assembly.Location)) ? "Daltemex.Module.dll" : Path.GetFileName(assembly.Location);
            // The download root sits under the machine-wide application data folder, so every user
            // on the machine shares the same download cache.
            var root = new StringBuilder(Path.Combine(
                Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "Daltemex\\Moxie"));
            // The application's own path is folded into the download path so that installs in
            // different folders or on different drives keep separate module caches.
            var moxieRoot = App.ApplicationDirectory;
            var dir = Directory.GetDirectoryRoot(moxieRoot);
            // Only a drive-letter root such as "C:\" yields a colon after the first character; a
            // UNC root has none, and then the path stays at the bare common root with no
            // Studio\Modules suffix.
            var index = dir.IndexOf(':');
            if(index > 0)
            {
                // Example: application at C:\Apps\Studio gives <CommonAppData>\Daltemex\Moxie\Drive
                // C\Apps\Studio\Studio\Modules; the colon is dropped so the result is a legal
                // folder name.
                root.AppendFormat("\\Drive {0}", dir.Substring(0,index));
                root.Append(moxieRoot.Substring(index + 1));
                root.Append(StudioModulesFolder);
            }

            ModuleDownloadPath = root.ToString();
        }

        #endregion Constructors

        #region Methods (40)

        // Public Methods (24) 

        /// <summary>
        /// Activates all module.
        /// </summary>
        public void ActivateAllModule()
        {
            foreach (ModuleProperties mp in ModuleProperties)
            {
                ModuleActivate(mp);
            }
        }

        /// <summary>
        /// Deselects module.
        /// </summary>
        public static void DeselectedModules()
        {
            foreach (ModuleProperties mp in ModuleProperties)
            {
                mp.IsFocused = false;
            }
        }

        /// <summary>
        /// Current selected module.
        /// </summary>
        /// <returns></returns>
        public static ModuleProperties CurrentSelectedModule()
        {
            foreach (ModuleProperties mp in ModuleProperties)
            {
                if (mp.IsFocused)
                    return mp;
            }

            return null;
        }

        /// <summary>
        /// Gets the module info.
        /// </summary>
        /// <param name="inputName">Name of the input.</param>
        /// <param name="name">The name.</param>
        /// <param name="version">The version.</param>
        public static void GetModuleInfo(string inputName, out string name, out Version version)
        {
            // Splits a file-style name into a dotted name prefix and up to four numeric version
            // parts. Example: "Foo.Bar.1.2.3" gives name "Foo.Bar" and version 1.2.3.0.
            var splits = inputName.Split('.');
            StringBuilder nameBuilder = new StringBuilder();
            int idx = 0;
            int major = 0;
            int minor = 0;
            int build = 0;
            int revision = 0;
            for (int i = 0; i < splits.Length; i++)
            {
                var s = splits[i];
                int value;
                // Missing version parts stay 0; a fifth number is ignored because the loop stops
                // after the fourth.
                if (int.TryParse(s, out value))
                {
                    switch (idx)
                    {
                        case 0:
                            major = value;
                            break;
                        case 1:
                            minor = value;
                            break;
                        case 2:
                            build = value;
                            break;
                        case 3:
                            revision = value;
                            break;
                    }
                    idx++;

                    if (idx > 3) break;
                }
                else
                {
                    // Once any number has been seen, the first non-numeric part ends parsing, so
                    // trailing text such as "module" or "dll" never joins the name.
                    if (idx != 0) break;

                    if (nameBuilder.Length == 0)
                    {
                        nameBuilder.Append(s);
                    }
                    else
                    {
                        nameBuilder.AppendFormat(".{0}", s);
                    }
                }
                
            }

            name = nameBuilder.ToString();
            // The four-argument Version constructor throws on negative parts; int.TryParse accepts
            // a leading minus sign, so a part like "-1" reaches here.
            version = new Version(major,minor,build,revision);

        }

        /// <summary>
        /// Gets the name of the module.
        /// </summary>
        /// <param name="name">The name.</param>
        /// <returns></returns>
        public static string GetModuleName(string name)
        {
            // Builds a display name by dropping the parts "daltemex", "module" and "zip" (any case)
            // and all integer parts, then joining the rest with spaces. Example:
            // "Daltemex.Chart.Tools.1.0.module" gives "Chart Tools"; an input made only of such
            // parts gives "".
            var splits = name.Split('.');
            StringBuilder sb = new StringBuilder();
            int value;
            for (int i = 0; i < splits.Length; i++)
            {
                string split = splits[i];
                if (string.Compare("daltemex", split, StringComparison.OrdinalIgnoreCase) != 0 
                    && string.Compare("module",split,StringComparison.OrdinalIgnoreCase) !=0 
                    && string.Compare("zip",split,StringComparison.OrdinalIgnoreCase) !=0 
                    && !int.TryParse(split, out value))
                {
                    if (sb.Length == 0)
                    {
                        sb.Append(split);
                    }
                    else
                    {
                        sb.AppendFormat(" {0}", split);
                    }   
                }
            }

            return sb.ToString();
        }

        /// <summary>
        /// Gets the properties of the specified module.
        /// </summary>
        /// <param name="name">The name.</param>
        /// <returns></returns>
        public static ModuleProperties GetModuleProperties(string name)
        {
            foreach (ModuleProperties mp in ModuleProperties)
            {
                // Matching here is exact and case-sensitive, unlike GetModuleProperty, which
                // ignores case.
                if (mp.Name == name)
                    return mp;
            }

            return null;
        }

        /// <summary>
        /// Get the specified modules property
        /// </summary>
        /// <param name="modulename">The modulename.</param>
        /// <returns></returns>
        public ModuleProperties GetModuleProperty(string modulename)
        {
            foreach (ModuleProperties mp in ModuleProperties)
            {
                if (string.Compare(mp.Name, modulename, StringComparison.OrdinalIgnoreCase) == 0)
                {
                    return mp;
                }
            }

            return null;
        }

        /// <summary>
        /// Loads the module file.
        /// </summary>
        /// <param name="file">The file to be loaded.</param>
        /// <returns>True if file was a proper module file and it was loaded, otherwise false</returns>
        public bool LoadModuleFile(string file)
        {
            if (!File.Exists(file)) return false;

            // The core module library sits beside the plug-ins but holds no add-in, so it is
            // skipped by file name only; a copy under another name would still be loaded.
            if (Path.GetFileName(file) == DaltemexModuleFile) return false;

            var assembly = LoadAssemblyFile(file);
            // A path already listed in ModuleProperties, ignoring case, is not set up a second
            // time. The assembly is still loaded first, though, so the check does not stop that
            // load.
            if (assembly != null
                    && !ModuleProperties.Any(mp => string.Compare(mp.Path, file, true) == 0))
            {
                // The root directory is always pushed in first in the loading process
                AssemblyResolver.AddPath(Path.GetDirectoryName(file));
                AddInBase addIn = GetModuleAddIn(assembly);
                if (addIn != null)
                {
                    var newmodAddIn = ModuleFactory.NewStudioAddIn(addIn);
                    if (newmodAddIn != null)
                    {
                        newmodAddIn.Assembly = assembly;
                        // this handles the ModuleProperties and creates the
                        // MoxieModule classes.
                        ModuleFactory.SetupModule(newmodAddIn);
                        ModuleLoad(newmodAddIn.ModuleProperties);
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Loads the modules.
        /// </summary>
        public void LoadModules(string path)
        {
            if (!Directory.Exists(path)) return;

            // Only the first level of subfolders is scanned, and subfolders come before the root
            // folder itself.
            string[] dirs = Directory.GetDirectories(path);
            foreach (string dir in dirs)
            {
                LoadDirectory(dir);
            }

            // the moxie directory is loaded last so all the
            // dependend modules are loaded first and discovered.
            LoadDirectory(path);

        }

        /// <summary>
        /// Loads the studio module.
        /// </summary>
        public void LoadStudioModule()
        {
            var m = new StudioModule();
            var mAddIn = ModuleFactory.NewStudioAddIn(m);
            mAddIn.Assembly = Assembly.GetExecutingAssembly();
            ModuleFactory.SetupModule(mAddIn);
            ModuleLoad(mAddIn.ModuleProperties);
            ModuleActivate(mAddIn.ModuleProperties);
            // The sync timer is started here only. Calling this method again starts a second
            // timer, and each added timer advances the shared counter every 10 seconds.
            _SyncTimer = new DispatcherTimer();
            _SyncTimer.Interval = new TimeSpan(0, 0, 10);
            _SyncTimer.Tick += _SyncTimer_Tick;
            _SyncTimer.Start();
        }

        /// <summary>
        /// Loads the user control.
        /// </summary>
        /// <param name="addIn">The add in.</param>
        /// <param name="controlName">Name of the control.</param>
        /// <returns></returns>
        public static UserControl LoadUserControl(ModuleAddIn addIn, string controlName)
        {
            UserControl userControl = null;
            try
            {
                var assembly = addIn.Assembly;
                if (assembly != null)
                {
                    // GetType returns null for an unknown name, so CreateInstance throws; the
                    // catch turns that, like any other failure, into a null return.
                    var type = assembly.GetType(controlName);
                    userControl = Activator.CreateInstance(type) as UserControl;
                }
            }
            catch
            {
                
            }
            return userControl;
        }

        /// <summary>
        /// Modules the activate.
        /// </summary>
        /// <param name="mp">The mp.</param>
        public static void ModuleActivate(ModuleProperties mp)
        {
            if (mp == null) return;

            mp.IsActive = true;
        }

        /// <summary>
        /// Resets the module sync counter.
        /// </summary>
        public void ResetModuleSyncCounter()
        {
            _SyncCount = 0;
        }

        /// <summary>
        /// Selects the module.
        /// </summary>
        /// <param name="oldModuleProperties">The old module properties.</param>
        /// <param name="newModuleProperties">The new module properties.</param>
        public static void SelectModule(ModuleProperties oldModuleProperties, ModuleProperties newModuleProperties)
        {
            // The focus is left unchanged when the same module is selected again, and it is left
            // unchanged when both arguments are null.
            if (oldModuleProperties == newModuleProperties)
                return;

            
            if (oldModuleProperties != null)
            {
                ModuleLostFocus(oldModuleProperties);
            }

            if (newModuleProperties == null) return;
            // The old module has already lost focus at this point, so if the new one is still
            // marked focused, two modules can hold focus together.
            if (newModuleProperties.IsFocused)
                return;

            try
            {
                ModuleActivate(newModuleProperties);
                ModuleGotFocus(newModuleProperties);
            }
            catch (Exception)
            {
                
            }
        }

        /// <summary>
        /// Shutdowns the modules.
        /// </summary>
        public void ShutdownModules()
        {
            foreach (var prof in ModuleProperties)
            {
                // Each module goes through the steps in reverse order of startup: first it loses
                // focus, then it is deactivated, then it is unloaded.
                ModuleLostFocus(prof);
                ModuleDeactivate(prof);
                ModuleUnload(prof);
            }
        }

        // Private Methods (16) 

        /// <summary>
        /// Gets the type of the assembly module add in base.
        /// </summary>
        /// <param name="assembly">The assembly.</param>
        /// <returns></returns>
        private static Type GetAssemblyModuleAddInBaseType(Assembly assembly)
        {
            try
            {
                // GetExportedTypes can throw when dependencies are missing or the image is bad;
                // such an assembly is treated as having no add-in.
                Type[] types = assembly.GetExportedTypes();
                foreach (Type type in types)
                {
                    // Only the first matching exported type is used, so an assembly that declares
                    // several add-ins will only have one of them created.
                    if (!type.IsAbstract
                        && type.IsClass
                        && type.BaseType != null
                        && IsAddInType(type))
                    {
                        return type;
                    }
                }
            }
            catch (BadImageFormatException)
            {
            }
            catch (TypeLoadException)
            {
            }
            catch (FileNotFoundException)
            {
            }
            catch (ReflectionTypeLoadException)
            {
            }
            
            return null;
        }

        /// <summary>
        /// Gets all the favorites.
        /// </summary>
        /// <returns></returns>
        private Collection<string> GetFavorites()
        {
            var c = new Collection<string>();

            foreach (ModuleProperties mp in ModuleProperties)
            {
                if (mp.IsFavorite)
                {
                    c.Add(mp.Name);
                }
            }
            return c;
        }

        /// <summary>
        /// Gets the module add in and creates the necessary module classes
        /// </summary>
        /// <param name="assembly">The assembly.</param>
        /// <returns></returns>
        private static AddInBase GetModuleAddIn(Assembly assembly)
        {
            Type addInType = GetAssemblyModuleAddInBaseType(assembly);
            if (addInType != null)
            {
                return Activator.CreateInstance(addInType) as AddInBase;
            }
            return null;
        }

        /// <summary>
        /// Determines whether is add in type the specified type.
        /// </summary>
        /// <param name="t">The type.</param>
        /// <returns></returns>
        private static bool IsAddInType(Type t)
        {
            if (t == null) return false;
            if (!t.IsSubclassOf(typeof(AddInBase))) return false;

            Type baseType = t.BaseType;
            // The base chain is also compared by full name, so a copy of AddInBase loaded from
            // another file still counts as an add-in base, as long as IsSubclassOf passed first.
            for (; baseType != null && baseType != typeof(Object); baseType = baseType.BaseType)
            {
                if (baseType.FullName == typeof(AddInBase).FullName)
                    return true;
            }

            return false;
        }

        /// <summary>
        /// Loads the assembly file allows for any file and not just a .dll causing it to load.
        /// </summary>
        /// <param name="s">The file name of the file to be loaded.</param>
        /// <returns></returns>
        private static Assembly LoadAssemblyFile(String s)
        {
            try
            {
                // LoadFile accepts any extension, so "*.module" files load just like DLLs. A file
                // that fails to load gives null rather than an error.
                return Assembly.LoadFile(s);
            }
            catch (Exception)
            {
            }
            return null;
        }

        /// <summary>
        /// Loads the directory.
        /// </summary>
        /// <param name="dir">The dir.</param>
        private void LoadDirectory(string dir)
        {
            DirectoryInfo di = new DirectoryInfo(dir);
            string dirName = di.Name;
            // A folder whose name starts with "~" is skipped, together with everything in it.
            if (dirName.StartsWith("~")) return;
            string[] files = null;

            // Files named "*.module" are loaded before "*.module.dll". The path check in
            // LoadModuleFile stops any single path from being set up twice.
            files = Directory.GetFileSystemEntries(dir, ModuleFilter);
            foreach (string file in files)
            {
                LoadModuleFile(file);
            }

            files = Directory.GetFileSystemEntries(dir, ModuleDllFilter);

            foreach (string file in files)
            {
                LoadModuleFile(file);
            }
        }

         /// <summary>
        /// Modules the advance timer.
        /// </summary>
        /// <param name="mp">The mp.</param>
        /// <param name="syncCount">The sync count.</param>
        private static void ModuleAdvanceTimer(ModuleProperties mp, ulong syncCount)
        {
            if (mp == null) return;

            mp.TimerValue = syncCount;
        }

        /// <summary>
        /// Modules the deactivate.
        /// </summary>
        /// <param name="mp">The mp.</param>
        private static void ModuleDeactivate(ModuleProperties mp)
        {
            if (mp == null) return;

            mp.IsActive = false;
        }

        /// <summary>
        /// Modules the got focus.
        /// </summary>
        /// <param name="mp">The mp.</param>
        private static void ModuleGotFocus(ModuleProperties mp)
        {
            if (mp == null) return;

            mp.IsFocused = true;
        }

        /// <summary>
        /// Modules the load.
        /// </summary>
        /// <param name="mp">The mp.</param>
        private static void ModuleLoad(ModuleProperties mp)
        {
            if (mp == null) return;

            mp.IsLoaded = true;
        }

        /// <summary>
        /// Modules the lost focus.
        /// </summary>
        /// <param name="mp">The mp.</param>
        private static void ModuleLostFocus(ModuleProperties mp)
        {
            if (mp == null) return;

            mp.IsFocused = false;
        }

        /// <summary>
        /// Modules the unload.
        /// </summary>
        /// <param name="mp">The mp.</param>
        private static void ModuleUnload(ModuleProperties mp)
        {
            if (mp == null) return;

            mp.IsLoaded = false;
        }

        void _SyncTimer_Tick(object sender, EventArgs e)
        {
            // Every module's TimerValue is set to the same count of elapsed ticks.
            // ResetModuleSyncCounter restarts this count from the next tick.
            _SyncCount++;
            foreach (ModuleProperties mp in ModuleProperties)
            {
                ModuleAdvanceTimer(mp, _SyncCount);
            }
        }

        #endregion Methods
    }

    /// <summary>
    /// Summary description for ModuleRibbonContent.
    /// </summary>
    public class ModuleRibbonContent
    {
        #region Fields (1)

        private DevComponents.WpfRibbon.Ribbon mainRibbon;

        #endregion Fields

        #region Constructors (1)

        public ModuleRibbonContent(DevComponents.WpfRibbon.Ribbon mainRibbon)
        {
            // This constructor argument is kept in a private field and is never copied into the
            // public Ribbon property, which starts as null.
            this.mainRibbon = mainRibbon;
            RibbonTabs = new Collection<DevComponents.WpfRibbon.RibbonTab>();
            RibbonContextGroups = new Collection<DevComponents.WpfRibbon.ContextGroup>();
        }

        #endregion Constructors

        #region Properties (3)

        /// <summary>
        /// Gets or sets the ribbon.
        /// </summary>
        /// <value>
        /// The ribbon.
        /// </value>
        public DevComponents.WpfRibbon.Ribbon Ribbon
        {
            get;
            set;
        }

        /// <summary>
        /// Gets the ribbon context groups.
        /// </summary>
        /// <value>
        /// The ribbon context groups.
        /// </value>
        public Collection<DevComponents.WpfRibbon.ContextGroup> RibbonContextGroups { get; private set; }

        /// <summary>
        /// Gets the ribbon tabs.
        /// </summary>
        /// <value>
        /// The ribbon tabs.
        /// </value>
        public Collection<DevComponents.WpfRibbon.RibbonTab> RibbonTabs { get; private set; }

        #endregion Properties
    }
}
