/*
 * Keeps the studio user's window placement, splitter widths, display settings and home page
 * buttons in an XML profile file under the program data path. It keeps the recent, favorite,
 * last-used and quick access toolbar lists in the local server's configuration settings. The
 * static Current instance holds the live values. LoadProfile walks the file with a forward-only
 * reader and hands each known element to a loader, while the static SaveProfile first pushes the
 * four lists to the server and then rewrites the whole file. InititializeLocalServer must run
 * before the list loaders or savers do anything, because each one returns early while no server is
 * set; the loaders also mark matching sidebar items. UpdateForm and its helpers apply a saved
 * rectangle and state to a window, fitting a maximized window to a screen's working area when
 * maximizing is not allowed.
 */
using DevComponents.WpfDock;
using Infralution.Localization.Wpf;
using Daltemex.Common;
using Daltemex.Data;
using Daltemex.Studio.Modules;
using Daltemex.Studio.Options;
using Daltemex.Studio.RecentItems;
using Daltemex.Studio.Sidebar;
using Daltemex.Studio.SimplifiedUi;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Interop;
using WinForms = System.Windows.Forms;
using System.Windows.Media;
using System.Xml;
using System.Xml.Linq;
using System.Xml.Serialization;

namespace Daltemex.Studio
{
    /// <summary>
    /// XmlRoot names the root element for XmlSerializer, but the profile file itself is written and
    /// parsed element by element in SaveProfile and LoadProfile.
    /// </summary>
    [XmlRoot("Profile")]
    public class Profile
    {
        #region Fields

        public const string ProfileExtension = ".Profile";
        /// <summary>
        /// Set by InititializeLocalServer; while it or its Configuration is null, every Get and
        /// Save list method returns without touching the lists or the server.
        /// </summary>
        private static Daltemex.Data.LocalBackboneServer _localServer = null;
        private static string _profileFilename = "Studio";
        private static string _profileFolder = "Daltemex";
        /// <summary>
        /// Backing field so the UseStudioModernView setter can compare against the old value and
        /// raise StudioStyleChanged only on a real change.
        /// </summary>
        private bool _useStudioModernView;

        #endregion Fields

        #region Events

        /// <summary>
        /// Event raised when the studio style is changed
        /// </summary>
        public event EventHandler StudioStyleChanged;

        #endregion Events

        #region Properties

        /// <summary>
        /// Shared instance used by the static loaders and savers, by SaveProfile and by the
        /// Settings branch of LoadProfile; it is built by the constructor when the type is first
        /// used.
        /// </summary>
        public static Profile Current = new Profile();
        public GridLength ClassicViewMainColumnWidth { get; set; }
        public bool Defaults { get; set; }

        public ObservableCollection<string> Favorites { get; private set; }

        /// <summary>
        /// The getter adds the extension and the setter strips folder and extension, so setting
        /// "C:\x\User.Profile" stores "User" and the getter then returns "User.Profile".
        /// </summary>
        public static string Filename
        {
            get { return _profileFilename + ProfileExtension; }
            set { _profileFilename = Path.GetFileNameWithoutExtension(value); }
        }

        public Rect FormRect { get; set; }
        public WindowState FormState { get; set; }
        public ObservableCollection<SimplifiedUiCommands.CommandId> HomePageButtons { get; set; }

        public string Language { get; set; }

        public Rect LastFormRect { get; set; }
        public Collection<LastUsed> LastUsed { get; private set; }

        public GridLength ModuleListWidth { get; set; }
        public ObservableCollection<ModuleProperties> ModuleProperties { get; private set; }
        public bool QatDefaults { get; set; }

        public ObservableCollection<OptionsCustomizeItem> QuickAccessCommands { get; private set; }

        public ObservableCollection<RecentItem> RecentItems { get; private set; }

        public bool ShowConnectionStatusChangeDialog { get; set; }

        public bool ShowDetails { get; set; }

        public bool ShowScreenTips { get; set; }

        public bool ShowStatusBar { get; set; }

        public bool SideBarCollapsed { get; set; }

        /// <summary>
        /// Static, so every Profile constructor overwrites it with MoxiePaths.ProgramDataPath.
        /// </summary>
        public static string ProfilePath = string.Empty;
        public GridLength StudioPageWidth { get; set; }

        /// <summary>
        /// Raises StudioStyleChanged only when the value actually flips. The constructor's
        /// assignment of true flips the default false, but no handler can be attached yet at that
        /// point.
        /// </summary>
        public bool UseStudioModernView
        {
            get { return _useStudioModernView; }
            set
            {
                if (!_useStudioModernView.Equals(value))
                {
                    _useStudioModernView = value;
                    OnStudioStyleChanged();
                }
            }
        }

        public string Version { get; set; }

        #endregion Properties

        /// <summary>
        /// The collections are created before RestoreDefaults runs, and RestoreDefaults is virtual,
        /// so an override runs here before any derived constructor body has run.
        /// </summary>
        public Profile()
        {
            ModuleProperties = new ObservableCollection<ModuleProperties>();
            Favorites = new ObservableCollection<string>();
            LastUsed = new Collection<LastUsed>();
            RecentItems = new ObservableCollection<RecentItem>();
            QuickAccessCommands = new ObservableCollection<OptionsCustomizeItem>();
            HomePageButtons = new ObservableCollection<SimplifiedUiCommands.CommandId>();
            UseStudioModernView = true;
            Language = "System Settings";
            ProfilePath = MoxiePaths.ProgramDataPath;
            RestoreDefaults();
        }

        /// <summary>
        /// Centres a rectangle that covers three quarters of the width and five sixths of the
        /// height of the primary work area, using integer division. For a 1920x1040 work area:
        /// widthBorder 240, heightBorder 86, giving (240, 86, 1440, 868).
        /// </summary>
        public void FormDefaults()
        {
            Rect WorkArea = SystemParameters.WorkArea;
            int workAreaWidth = (int)WorkArea.Width;
            int workAreaHeight = (int)SystemParameters.WorkArea.Height;
            int heightBorder = workAreaHeight / 12;
            int widthBorder = workAreaWidth / 8;
            FormRect = new Rect(widthBorder, heightBorder, workAreaWidth - (widthBorder * 2), workAreaHeight - (heightBorder * 2));
        }

        /// <summary>
        /// Matches names case-insensitively through ToLower. DefaultIfEmpty(null) turns an empty
        /// list into a single null that the predicate skips, so the result is null when nothing
        /// matches. name is only dereferenced for items with a non-empty ModuleName.
        /// </summary>
        public Daltemex.Studio.Modules.LastUsed GetLastUsed(string name)
        {
            return LastUsed.DefaultIfEmpty(null).FirstOrDefault(i => i != null && !string.IsNullOrEmpty(i.ModuleName) && i.ModuleName.ToLower().Equals(name.ToLower()));
        }

        /// <summary>
        /// Loads recent, favorite, last-used and QAT lists in that order; each loader except the
        /// QAT one walks App.MainForm.SidebarControl, so the main form and its sidebar must already
        /// exist.
        /// </summary>
        public static void InititializeLocalServer(LocalBackboneServer server)
        {
            _localServer = server;
            GetRecentItems();
            GetFavoriteItems();
            GetLastUsedItems();
            GetQatItems();
        }

        /// <summary>
        /// Loads the user profile.
        /// </summary>
        /// <returns>True if the profile is loaded properly, otherwise false if the profile doesn't exist.</returns>
        public bool LoadProfile()
        {
            // Passing false only builds the path; no directory is created for a read.
            string file = GetProfilePathAndFilename(false);

            // Reset before the existence check, so a missing file still leaves SideBarCollapsed
            // false while the method returns false with everything else untouched.
            SideBarCollapsed = false;

            if (!File.Exists(file))
            {
                return false;
            }

            // Cleared only once a file exists, so a false return keeps the true set by
            // RestoreDefaults.
            Defaults = false;

            XmlTextReader xmlIn = new XmlTextReader(file);
            // With no resolver, external resources such as DTDs referenced by the file are not
            // fetched.
            xmlIn.XmlResolver = null;

            // A malformed file ends the loop at the first XmlException; values read before that
            // point are kept and the method still returns true.
            try
            {
                xmlIn.Read();

                while (xmlIn.Read())
                {
                    // Whitespace and text nodes have an empty Name and match no branch; the known
                    // elements are written with attributes only, so each is handled once per
                    // occurrence.
                    if (xmlIn.Name != "Profile")
                    {
                        if (xmlIn.Name == "FormState")
                        {
                            // LoadFormState writes FormRect and FormState on this instance, not on
                            // Current.
                            LoadFormState(xmlIn);
                        }
                        else if (xmlIn.Name == "HomePageButton")
                        {
                            int buttonId;

                            // Id carries the byte value SaveProfile writes, and the Command
                            // attribute is ignored here. The cast through byte wraps larger
                            // numbers, so "300" becomes 44. Buttons are appended to Current's list
                            // without clearing it first.
                            if (int.TryParse(xmlIn.GetAttribute("Id"), out buttonId))
                            {
                                Current.HomePageButtons.Add((SimplifiedUiCommands.CommandId)(byte)buttonId);
                            }
                        }
                        else if (xmlIn.Name == "Settings")
                        {
                            // These locals hold the values used when an attribute is missing or
                            // unparsable.
                            string languageCode = "en";
                            bool showDetails = true;
                            bool showStatusBar = true, showScreenTips = true, showConnectionStatusChangeDialog = true;

                            int languageIndex;

                            // A numeric Language attribute is ignored and "en" is kept. Only a
                            // non-numeric value is used as the language code. A missing attribute
                            // also fails the parse, and then "en" is kept.
                            if (!int.TryParse(xmlIn.GetAttribute("Language"), out languageIndex))
                            {
                                languageCode = xmlIn.GetAttribute("Language") ?? languageCode;
                            }

                            bool value;

                            // bool.TryParse accepts "True" and "False" in any case, which matches
                            // what bool.ToString writes in SaveProfile.
                            if (bool.TryParse(xmlIn.GetAttribute("ShowDetails"), out value))
                            {
                                showDetails = value;
                            }

                            if (bool.TryParse(xmlIn.GetAttribute("ShowStatusBar"), out value))
                            {
                                showStatusBar = value;
                            }

                            if (bool.TryParse(xmlIn.GetAttribute("ShowScreenTips"), out value))
                            {
                                showScreenTips = value;
                            }

                            if (bool.TryParse(xmlIn.GetAttribute("ShowConnectionStatusChangeDialog"), out value))
                            {
                                showConnectionStatusChangeDialog = value;
                            }

                            string version = xmlIn.GetAttribute("Version");

                            // A missing or invalid attribute selects the classic view (false),
                            // unlike the constructor's default of true; the setter may raise
                            // StudioStyleChanged on this instance.
                            if (bool.TryParse(xmlIn.GetAttribute("UseStudioModernView"), out value))
                            {
                                UseStudioModernView = value;
                            }
                            else
                            {
                                UseStudioModernView = false;
                            }

                            if (bool.TryParse(xmlIn.GetAttribute("SideBarCollapsed"), out value))
                            {
                                SideBarCollapsed = value;
                            }
                            else
                            {
                                SideBarCollapsed = false;
                            }

                            // The values are copied onto Current, so when LoadProfile runs on
                            // another instance the style, language and flags still land on the
                            // shared profile, and Current's own subscribers see any style change.
                            Current.UseStudioModernView = UseStudioModernView;
                            Current.Language = languageCode;
                            Current.ShowDetails = showDetails;
                            Current.ShowStatusBar = showStatusBar;
                            Current.ShowScreenTips = showScreenTips;
                            Current.ShowConnectionStatusChangeDialog = showConnectionStatusChangeDialog;
                            Current.Version = version;
                        }
                        else if (xmlIn.Name == "StudioUserPositions")
                        {
                            LoadUserPositions(xmlIn);
                        }
                    }
                }
            }
            catch (XmlException)
            {
            }
            finally
            {
                xmlIn.Close();
            }

            return true;
        }

        /// <summary>
        /// Resets only the flags below. Window geometry, language, view style and the lists keep
        /// their values.
        /// </summary>
        public virtual void RestoreDefaults()
        {
            Defaults = true;
            QatDefaults = true;
            ShowDetails = true;
            ShowStatusBar = true;
            ShowScreenTips = true;
            ShowConnectionStatusChangeDialog = true;
        }

        /// <summary>
        /// The collection is emptied and then replaced by whatever
        /// StudioTabControl.GetDefaultHomePageButtons returns when given the emptied collection.
        /// </summary>
        public void RestoreSimplifiedUiHomePageDefaults()
        {
            if (HomePageButtons != null && HomePageButtons.Count > 0)
            {
                HomePageButtons.Clear();
            }
            HomePageButtons = StudioTabControl.GetDefaultHomePageButtons(HomePageButtons);
        }

        /// <summary>
        /// The four list savers run first and do nothing without a local server; the file is then
        /// rewritten from Current, and writer exceptions propagate to the caller.
        /// </summary>
        public static bool SaveProfile(Window form)
        {
            SaveRecentItems();
            SaveFavoriteItems();
            SaveLastUSedItems();
            SaveQatItems();

            string fileName = GetProfilePathAndFilename(true);

            // A null encoding makes XmlTextWriter write UTF-8.
            XmlTextWriter xmlOut = new XmlTextWriter(fileName, null) { Formatting = Formatting.Indented };
            xmlOut.WriteStartDocument();
            xmlOut.WriteStartElement("Profile");
            // Explicit newlines are written between elements alongside the indented formatting.
            xmlOut.WriteString(Environment.NewLine);

            xmlOut.WriteStartElement("FormState");
            // The saved rectangle comes from StudioCommon.FormGetWindowPlacement on the native
            // handle, not from the WPF Left, Top, Width and Height properties.
            IntPtr handle = new WindowInteropHelper(form).Handle;
            var rect = StudioCommon.FormGetWindowPlacement(handle);

            xmlOut.WriteAttributeString("Top", rect.Top.ToString());
            xmlOut.WriteAttributeString("Left", rect.Left.ToString());
            xmlOut.WriteAttributeString("Width", rect.Width.ToString());
            xmlOut.WriteAttributeString("Height", rect.Height.ToString());

            // A minimized window is stored as Normal so the next start does not open minimized;
            // LoadFormState also maps Minimized to Normal.
            if (form.WindowState != WindowState.Minimized)
            {
                xmlOut.WriteAttributeString("WindowState", form.WindowState.ToString());
            }
            else
            {
                xmlOut.WriteAttributeString("WindowState", WindowState.Normal.ToString());
            }

            xmlOut.WriteEndElement();
            xmlOut.WriteString(Environment.NewLine);

            // Written between FormState and Settings; LoadProfile matches elements by name, so
            // their order in the file does not matter when reading.
            SaveSplitterPositions(xmlOut);

            xmlOut.WriteStartElement("Settings");
            // Language must not be null here, since ToString is called on it; LoadProfile and the
            // constructor always assign a non-null value.
            xmlOut.WriteAttributeString("Language", Current.Language.ToString());
            xmlOut.WriteAttributeString("ShowDetails", Current.ShowDetails.ToString());
            xmlOut.WriteAttributeString("ShowStatusBar", Current.ShowStatusBar.ToString());
            xmlOut.WriteAttributeString("ShowConnectionStatusChangeDialog", Current.ShowConnectionStatusChangeDialog.ToString());
            xmlOut.WriteAttributeString("ShowScreenTips", Current.ShowScreenTips.ToString());
            xmlOut.WriteAttributeString("Version", Profile.Current.Version);
            xmlOut.WriteAttributeString("UseStudioModernView", Current.UseStudioModernView.ToString());
            xmlOut.WriteAttributeString("SideBarCollapsed", Current.SideBarCollapsed.ToString());
            xmlOut.WriteEndElement();
            xmlOut.WriteString(Environment.NewLine);

            // Command holds the enum name for readers of the file, and Id holds the byte value
            // that LoadProfile actually reads back.
            foreach (var homeButton in Current.HomePageButtons)
            {
                xmlOut.WriteStartElement("HomePageButton");
                string confBuffer = string.Format("{0}", (byte)homeButton);
                xmlOut.WriteAttributeString("Command", homeButton.ToString());
                xmlOut.WriteAttributeString("Id", confBuffer);
                xmlOut.WriteEndElement();
                xmlOut.WriteString(Environment.NewLine);
            }

            xmlOut.WriteEndElement();
            xmlOut.WriteEndDocument();
            xmlOut.WriteString(Environment.NewLine);
            xmlOut.Close();

            return true;
        }

        /// <summary>
        /// BeginInit and EndInit batch the changes, and the finally block ensures EndInit runs even
        /// if a step throws. A maximized request that may not maximize is sized to the working area
        /// of the screen holding rect and left Normal; otherwise rect is applied directly.
        /// </summary>
        public static void UpdateForm(Window form, Rect rect, WindowState windowState, bool canMaximize)
        {
            form.BeginInit();

            try
            {
                if (windowState == WindowState.Maximized && !canMaximize)
                {
                    var workRect = GetWorkingArea(rect);
                    UpdateWindowRect(form, workRect);
                    UpdateWindowState(form, windowState, canMaximize);
                }
                else
                {
                    UpdateWindowRect(form, rect);
                    // The state is assigned first and then normalized, so a Minimized request ends
                    // as Normal and Maximized stays only when canMaximize is true.
                    form.WindowState = windowState;
                    UpdateWindowState(form, windowState, canMaximize);
                }
            }
            finally
            {
                form.EndInit();
            }
        }

        /// <summary>
        /// Maximized with canMaximize gives Maximized; every other combination, Minimized included,
        /// gives Normal.
        /// </summary>
        public static void UpdateWindowState(Window window, WindowState state, bool canMaximize)
        {
            if (state == WindowState.Maximized)
            {
                if (canMaximize)
                {
                    window.WindowState = WindowState.Maximized;
                }
                else
                {
                    window.WindowState = WindowState.Normal;
                }
            }
            else
            {
                window.WindowState = WindowState.Normal;
            }
        }

        /// <summary>
        /// Raise the StudioStyleChanged event
        /// </summary>
        protected virtual void OnStudioStyleChanged()
        {
            // Copying the delegate to a local means a handler removed on another thread between
            // the null check and the call cannot cause a null invocation.
            var temp = StudioStyleChanged;

            if (temp != null)
            {
                temp(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Returns the full path of Filename inside path when that file exists, and an empty string
        /// for an empty path or a missing file.
        /// </summary>
        private static string CheckProfilePath(string path)
        {
            if (string.IsNullOrEmpty(path))
            {
                return string.Empty;
            }

            string profile = FilePath(path);

            if (File.Exists(profile))
            {
                return profile;
            }

            return string.Empty;
        }

        private static string FilePath(string path)
        {
            return Path.Combine(path, Filename);
        }

        /// <summary>
        /// Favorites are replaced only when the setting exists. Sidebar items whose ModuleName
        /// equals a label (case-sensitive) are flagged, but items missing from the list are not
        /// reset to false.
        /// </summary>
        private static void GetFavoriteItems()
        {
            if (_localServer == null || _localServer.Configuration == null)
            {
                return;
            }

            System.Xml.Linq.XElement favoritesSetting;

            // Uses the same section, key and version as SaveFavoriteItems.
            if (_localServer.Configuration.TryGetSetting("Studio", "FavoriteItemsData", new Version(1, 0, 0), out favoritesSetting))
            {   
                Current.Favorites.Clear();

                // Attributes("Label") skips any FavoriteItem element that has no Label attribute.
                IEnumerable<string> favorites =
                    from el in favoritesSetting.Elements("FavoriteItem").Attributes("Label")
                    select el.Value;

                foreach (var favorite in favorites)
                {
                    Current.Favorites.Add(favorite);
                }

                foreach (SidebarItem item in App.MainForm.SidebarControl.Data.All)
                {
                    if (Current.Favorites.Contains(item.ModuleName))
                    {
                        item.ModuleProperties.IsFavorite = true;
                    }
                }
            }
        }

        /// <summary>
        /// Each LastUsedItem child is read by LastUsed.ReadXml from its own reader; the lazy Select
        /// runs while the Add loop enumerates it. Each sidebar item gets the DateTime of the first
        /// entry whose name matches exactly, unlike the case-insensitive GetLastUsed.
        /// </summary>
        private static void GetLastUsedItems()
        {
            if (_localServer == null || _localServer.Configuration == null)
            {
                return;
            }

            System.Xml.Linq.XElement LastUsedSetting;

            if (_localServer.Configuration.TryGetSetting("Studio", "LastUsedItemsData", new Version(1, 0, 0), out LastUsedSetting))
            {   
                Current.LastUsed.Clear();

                IEnumerable<LastUsed> lastUsedItems = LastUsedSetting.Elements("LastUsedItem").Select(lui =>
                {
                    var l = new LastUsed();
                    using (var reader = lui.CreateReader())
                    {
                        l.ReadXml(reader);
                    }
                    return l;
                });

                foreach (var lastUsed in lastUsedItems)
                {
                    Current.LastUsed.Add(lastUsed);
                }

                foreach (SidebarItem item in App.MainForm.SidebarControl.Data.All)
                {
                    foreach (var lu in Current.LastUsed)
                    {
                        if (lu.ModuleName == item.ModuleName)
                        {
                            item.ModuleProperties.LastUsed = lu.DateTime;
                            break;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// The path is always ProgramDataPath\Studio.Profile, whatever Filename holds. With create
        /// set, the folder is made if needed; any exception is printed to debug output and an empty
        /// string is returned.
        /// </summary>
        private static string GetProfilePathAndFilename(bool create)
        {
            // The Studio.Profile file is saved in the program data directory
            var file = string.Format(@"{0}\Studio.Profile", MoxiePaths.ProgramDataPath);

            if (!create)
            {
                return file;
            }

            if (!string.IsNullOrEmpty(file))
            {
                string directory = Path.GetDirectoryName(file);

                try
                {
                    if ( (directory != null) && (!Directory.Exists(directory)))
                    {
                        Directory.CreateDirectory(directory);
                    }

                    return file;
                }
                catch (Exception ioException)
                {
                    Debug.Print(file);
                    Debug.Print(ioException.Message);
                }
            }

            return string.Empty;
        }

        /// <summary>
        /// Finding the setting clears QatDefaults and all Qat flags, then sets Qat on each command
        /// whose Text equals a saved Command. Saved commands with no match are ignored, and repeats
        /// are harmless.
        /// </summary>
        private static void GetQatItems()
        {
            if (_localServer == null || _localServer.Configuration == null)
            {
                return;
            }

            System.Xml.Linq.XElement QATSetting;

            if (_localServer.Configuration.TryGetSetting("Studio", "QATData", new Version(1, 0, 0), out QATSetting))
            {   
                Current.QatDefaults = false;

                // set all existing to not qat
                foreach (var item in Current.QuickAccessCommands)
                {
                    item.Qat = false;
                }

                IEnumerable<string> DefaultQATCommands =
                    from el in QATSetting.Elements("QuickAccessToolbarItem").Attributes("Command")
                    select el.Value;

                // set the selected ones to qat
                foreach (var item in DefaultQATCommands)
                {
                    var qatItem = Current.QuickAccessCommands.FirstOrDefault(ic => ic.Text == item);
                    if (qatItem != null)
                    {
                        qatItem.Qat = true;
                    }
                }
            }
        }

        /// <summary>
        /// Loaded items are appended without clearing the list, and every sidebar item is linked
        /// whether or not the setting existed. The CollectionChanged subscription at the end makes
        /// each later change save the whole list at once.
        /// </summary>
        private static void GetRecentItems()
        {
            if (_localServer == null || _localServer.Configuration == null)
            {
                return;
            }

            System.Xml.Linq.XElement RecentSetting;

            if (_localServer.Configuration.TryGetSetting("Studio", "RecentItemsData", new Version(1, 0, 0), out RecentSetting))
            {
                IEnumerable<RecentItem> recentItems = RecentSetting.Elements("RecentItem").Select(ri =>
                {
                    var r = new RecentItem();
                    using (var reader = ri.CreateReader())
                    {
                        r.ReadXml(reader);
                    }
                    return r;
                });

                foreach (var recent in recentItems)
                {
                    Current.RecentItems.Add(recent);
                }
            }

            foreach (SidebarItem item in App.MainForm.SidebarControl.Data.All)
            {
                RecentItemsHelper.Link(Current.RecentItems, item.ModuleProperties);
            }

            Current.RecentItems.CollectionChanged += new NotifyCollectionChangedEventHandler(RecentItems_CollectionChanged);

        }

        /// <summary>
        /// Returns the working area of the first screen that wholly contains rect, after truncating
        /// it to integers; a rectangle spanning two monitors fits none and falls back to the
        /// primary screen.
        /// </summary>
        private static Rect GetWorkingArea(Rect rect)
        {
            var allScreens = WinForms.Screen.AllScreens;

            foreach (var screen in allScreens)
            {
                var workingArea = screen.WorkingArea;

                if (workingArea.Contains(new System.Drawing.Rectangle((int)rect.Left, (int)rect.Top, (int)rect.Width, (int)rect.Height)))
                {
                    return new Rect(workingArea.Left, workingArea.Top, workingArea.Width, workingArea.Height);
                }
            }

            var primaryScreen = WinForms.Screen.PrimaryScreen;
            var primaryWorkingArea = primaryScreen.WorkingArea;
            return new Rect(primaryWorkingArea.Left, primaryWorkingArea.Top, primaryWorkingArea.Width, primaryWorkingArea.Height);
        }

        /// <summary>
        /// Starts from FormDefaults, overrides it with any parsable saved values, then clamps to
        /// the virtual screen. Sizes are limited to between 100 and the screen size; the position
        /// is moved inward using the unclamped right and bottom edges.
        /// </summary>
        private void LoadFormState(XmlTextReader xmlIn)
        {
            int maxWidth = (int)SystemParameters.VirtualScreenWidth;
            int maxHeight = (int)SystemParameters.VirtualScreenHeight;
            int maxLeft = (int)SystemParameters.VirtualScreenLeft;
            int maxTop = (int)SystemParameters.VirtualScreenTop;
            int right = maxLeft + maxWidth;
            int bottom = maxTop + maxHeight;

            FormDefaults();

            int top = (int)FormRect.Top;
            int left = (int)FormRect.Left;
            int width = (int)FormRect.Width;
            int height = (int)FormRect.Height;

            int value;

            if (int.TryParse(xmlIn.GetAttribute("Top"), out value))
            {
                top = value;
            }

            if (int.TryParse(xmlIn.GetAttribute("Left"), out value))
            {
                left = value;
            }

            if (int.TryParse(xmlIn.GetAttribute("Width"), out value))
            {
                width = value;
            }

            if (int.TryParse(xmlIn.GetAttribute("Height"), out value))
            {
                height = value;
            }

            // Worked example on a 0,0 1920x1080 virtual screen: Left 1800 and Width 600 give
            // ourRight 2400 past 1920, so left becomes 1920 - 600 = 1320. Horizontally only one
            // correction applies because of else-if.
            int ourRight = left + width;
            width = Math.Max(100, Math.Min(width, maxWidth));
            if (left < maxLeft)
            {
                left = maxLeft;
            }
            else if (ourRight > right)
            {
                left = right - width;
            }

            // The vertical checks are independent ifs, so both may apply. With Top -50 and Height
            // 2000: ourBottom 1950, height clamps to 1080, top becomes 0, then 1950 > 1080 sets
            // top to 1080 - 1080 = 0.
            int ourBottom = top + height;
            height = Math.Max(100, Math.Min(height, maxHeight));
            if (top < maxTop)
            {
                top = maxTop;
            }

            if (ourBottom > bottom)
            {
                top = bottom - height;
            }

            var windowState = WindowState.Normal;
            // Only "Maximized" is kept; Minimized, Normal, a missing attribute and any other text
            // all become Normal.
            switch (xmlIn.GetAttribute("WindowState"))
            {
                case "Normal":
                    windowState = WindowState.Normal;
                    break;
                case "Minimized":
                    windowState = WindowState.Normal;
                    break;
                case "Maximized":
                    windowState = WindowState.Maximized;
                    break;
                default:
                    windowState = WindowState.Normal;
                    break;
            }

            FormState = windowState;
            FormRect = new Rect(left, top, width, height);
        }

        /// <summary>
        /// Values are parsed with the invariant culture to match ConvertToInvariantString in
        /// SaveSplitterPositions, so "250" gives 250 pixels, "Auto" gives Auto and "2*" gives a
        /// star width. A bad format keeps the current value; only a missing StudioPageWidthLeft
        /// resets to Auto.
        /// </summary>
        private void LoadUserPositions(XmlTextReader xmlIn)
        {
            var gridLengthConverter = new GridLengthConverter();
            string modulePaneMemberWidthLeft = xmlIn.GetAttribute("ModuleListWidthLeft");
            object gridLengthValue;

            try
            {
                if (!string.IsNullOrEmpty(modulePaneMemberWidthLeft) && ((gridLengthValue = gridLengthConverter.ConvertFromString(null, System.Globalization.CultureInfo.InvariantCulture, modulePaneMemberWidthLeft)) != null))
                {
                    Current.ModuleListWidth = (GridLength)gridLengthValue;
                }
            }
            catch (FormatException)
            {
                // already have a default value, so we don't need to do anything here.
            }

            var classicViewMainColumnWidth = xmlIn.GetAttribute("ClassicViewMainColumnWidth");

            try
            {
                if (!string.IsNullOrEmpty(classicViewMainColumnWidth))
                {
                    var mainColumnWidthValue = gridLengthConverter.ConvertFromString(null, System.Globalization.CultureInfo.InvariantCulture, classicViewMainColumnWidth);
                    if (mainColumnWidthValue != null)
                    {
                        Current.ClassicViewMainColumnWidth = (GridLength)mainColumnWidthValue;
                    }
                }
            }
            catch (FormatException)
            {
            }

            // The first local is reused here for the studio page width attribute.
            modulePaneMemberWidthLeft = xmlIn.GetAttribute("StudioPageWidthLeft");
            if (!string.IsNullOrEmpty(modulePaneMemberWidthLeft))
            {
                try
                {
                    if ((gridLengthValue = gridLengthConverter.ConvertFromString(null, System.Globalization.CultureInfo.InvariantCulture, modulePaneMemberWidthLeft)) != null)
                    {
                        Current.StudioPageWidth = (GridLength)gridLengthValue;
                    }
                }
                catch (FormatException)
                {
                }
            }
            else
            {
                Current.StudioPageWidth = GridLength.Auto;
            }
        }

        /// <summary>
        /// Saves the whole quick access list whenever the collection it is attached to changes.
        /// </summary>
        private static void QAT_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            SaveQatItems();
        }

        /// <summary>
        /// Subscribed in GetRecentItems, so every add, remove or reset of RecentItems rewrites the
        /// full recent list on the server.
        /// </summary>
        private static void RecentItems_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            SaveRecentItems();
        }

        /// <summary>
        /// Writes one FavoriteItem element with a Label per favorite; GetFavoriteItems reads only
        /// the children, so the root name is not checked on load.
        /// </summary>
        private static void SaveFavoriteItems()
        {
            if (_localServer == null || _localServer.Configuration == null)
            {
                return;
            }

            var favSettings = new System.Xml.Linq.XElement("FavoriteItems",
                 from f in Current.Favorites
                 select new System.Xml.Linq.XElement("FavoriteItem", new System.Xml.Linq.XAttribute("Label", f)));
            
            _localServer.Configuration.SaveSetting("Studio", "FavoriteItemsData", new Version(1, 0, 0), favSettings);
        }

        /// <summary>
        /// Each item's WriteXml writes into the LastUsed element; GetLastUsedItems reads children
        /// named LastUsedItem, so the shape of WriteXml's output is what connects the two.
        /// </summary>
        private static void SaveLastUSedItems()
        {
            if (_localServer == null || _localServer.Configuration == null)
            {
                return;
            }

            var lastUsedSettings = new System.Xml.Linq.XElement("LastUsed");

            // The writer buffers nodes into the element and is disposed before SaveSetting, so the
            // element is complete when it is saved.
            using (var writer = lastUsedSettings.CreateWriter())
            {
                foreach (var item in Current.LastUsed)
                {
                    item.WriteXml(writer);
                }
            }

            _localServer.Configuration.SaveSetting("Studio", "LastUsedItemsData", new Version(1, 0, 0), lastUsedSettings);
        }

        /// <summary>
        /// Only commands with Qat set are saved, by Text and in the order of QuickAccessCommands;
        /// GetQatItems matches them back by Text.
        /// </summary>
        private static void SaveQatItems()
        {
            if (_localServer == null || _localServer.Configuration == null)
            {
                return;
            }

            var qatItems = new System.Xml.Linq.XElement("QuickAccessToolbarItems",
                from q in Current.QuickAccessCommands.Where(oc => oc.Qat == true)
                select new System.Xml.Linq.XElement("QuickAccessToolbarItem", new System.Xml.Linq.XAttribute("Command", q.Text)));
            
            _localServer.Configuration.SaveSetting("Studio", "QATData", new Version(1, 0, 0), qatItems);
        }

        /// <summary>
        /// Same pattern as the last-used saver: each RecentItem's WriteXml fills the RecentItems
        /// element, which GetRecentItems later reads back through RecentItem.ReadXml.
        /// </summary>
        private static void SaveRecentItems()
        {
            if (_localServer == null || _localServer.Configuration == null)
            {
                return;
            }

            var recentItemSettings = new System.Xml.Linq.XElement("RecentItems");

            using (var writer = recentItemSettings.CreateWriter())
            {
                foreach (var item in Current.RecentItems)
                {
                    item.WriteXml(writer);
                }
            }

            _localServer.Configuration.SaveSetting("Studio", "RecentItemsData", new Version(1, 0, 0), recentItemSettings);
        }

        /// <summary>
        /// Invariant strings keep the file readable by LoadUserPositions whatever the system
        /// culture; the element is still written, without attributes, when Current is null.
        /// </summary>
        private static void SaveSplitterPositions(XmlTextWriter xmlOut)
        {
            var gridLengthConverter = new GridLengthConverter();
            xmlOut.WriteStartElement("StudioUserPositions");

            if (Current != null)
            {
                xmlOut.WriteAttributeString("ModuleListWidthLeft", gridLengthConverter.ConvertToInvariantString(Current.ModuleListWidth));
                xmlOut.WriteAttributeString("StudioPageWidthLeft", gridLengthConverter.ConvertToInvariantString(Current.StudioPageWidth));
                xmlOut.WriteAttributeString("ClassicViewMainColumnWidth", gridLengthConverter.ConvertToInvariantString(Current.ClassicViewMainColumnWidth));
            }

            xmlOut.WriteEndElement();
            xmlOut.WriteString(Environment.NewLine);
        }

        /// <summary>
        /// Sets position and size in WPF device-independent units; during UpdateForm this happens
        /// inside BeginInit and EndInit.
        /// </summary>
        private static void UpdateWindowRect(Window form, Rect rect)
        {
            form.Top = rect.Top;
            form.Left = rect.Left;
            form.Width = rect.Width;
            form.Height = rect.Height;
        }
    }
}
