using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Management;
using System.Reflection;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media.Imaging;
using CustomBootstrapperShared.Properties;
using Microsoft.Tools.WindowsInstallerXml.Bootstrapper;

namespace CustomBootstrapperShared
{
    public class MainViewModel : INotifyPropertyChanged
    {
        #region Fields
        /// <summary>
        /// Created in the constructor; GetRequestedPackage reads its Data.Packages.
        /// </summary>
        private BootstrapperApplicationData _BootstrapperApplicationData = null;

        private BootstrapperApplication _Bootstrapper;

        private ClientPackage _ClientPackage;

        private BitmapImage _Icon;

        private string _title;

        /// <summary>
        /// Replaced in the constructor by a one-entry list; Logs exposes this same list instance,
        /// so callers can add to it.
        /// </summary>
        private List<string> logs = new List<string>();

        /// <summary>
        /// The InstallState fields track each wizard step's progress, and their setters raise
        /// PropertyChanged on every set, even when the value is unchanged.
        /// </summary>
        private InstallState _WelcomeInstallState;

        private InstallStage _InstallStage;

        private InstallState _ComponentSelectionInstallState;

        private InstallState _InstallationInstallState;

        private InstallState _EulaInstallState;

        private InstallState _DoneInstallState;

        private InstallState _ProgressInstallState;

        private string _MsiVersion;

        private string _OperatingSystem;

        private string _OperatingSystemBit;

        private string _CopyrightMessage;

        private ICommand _HelpCommand;

        private ICommand _MinimizeCommand;

        private ICommand _CloseCommand;

        private WindowState _WindowState;

        private int _Width;

        private int _Height;

        private bool _IsUserCancelled;
        #endregion Fields

        #region Events

        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Raises nothing when no handler is attached.
        /// </summary>
        private void OnPropertyChanged(string propertyName)
        {
            if (this.PropertyChanged != null)
            {
                this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
        #endregion Events

        #region Constructors
        public MainViewModel(BootstrapperApplication bootstrapper)
        {
            // Assigned first because CreateLogDirectory and WriteHelpFiletoLogDirectory log
            // through Bootstrapper.Engine on failure.
            Bootstrapper = bootstrapper;
            _BootstrapperApplicationData = new BootstrapperApplicationData();
            // ClientPackage must be set before the two directory steps below, which read its
            // LogDirectory and HelpFile paths.
            ClientPackage = new ClientPackage(GetRequestedPackage());
            // Overwrites the field initializer's empty list with one holding the single entry
            // WixBundleLog.
            logs = new List<string>
                        {
                            "WixBundleLog"
                        };
            CreateLogDirectory();
            WriteHelpFiletoLogDirectory();
        }
        #endregion Constructors

        #region Properties
        public BootstrapperApplication Bootstrapper
        {
            get => _Bootstrapper; private set => _Bootstrapper = value;
        }

        public ClientPackage ClientPackage
        {
            get
            {
                return this._ClientPackage;
            }
            set
            {
                // A null value is ignored, so ClientPackage keeps its previous package and
                // MSIVersion is not refreshed.
                if (value != null)
                {
                    this._ClientPackage = value;
                    // MSIVersion is derived from the package version, through VersionText, each
                    // time a package is assigned.
                    this.MSIVersion = VersionText.UpdateVersionifMinorNumberIsSingleDigit(_ClientPackage.Version);
                    this.OnPropertyChanged("ClientPackage");
                }
            }
        }

        public BitmapImage Icon
        {
            get
            {
                return _ClientPackage.Icon;
            }

            set
            {
                if (value != null)
                {
                    _Icon = value;
                    OnPropertyChanged("Icon");
                }
            }
        }

        public string Title
        {
            get
            {
                // When the package Id matches Resources.Moxie ignoring case, the title shows the
                // Id and the install type; any other Id appears as the second argument after
                // Resources.Moxie.
                if (this.ClientPackage.Id.Equals(Resources.Moxie, StringComparison.InvariantCultureIgnoreCase))
                {
                    _title = string.Format(Resources.Title, this.ClientPackage.Id, this.ClientPackage.InstallType);
                }
                else
                {
                    _title = string.Format(Resources.Title, Resources.Moxie, this.ClientPackage.Id);
                }

                return _title;
            }
        }

        public InstallState WelcomeInstallState
        {
            get
            {
                return _WelcomeInstallState;
            }

            set
            {
                _WelcomeInstallState = value;
                OnPropertyChanged("WelcomeInstallState");
            }
        }

        public InstallStage InstallStage
        {
            get
            {
                return _InstallStage;
            }

            set
            {
                _InstallStage = value;
                OnPropertyChanged("InstallStage");
            }
        }

        public InstallState ComponentSelectionInstallState
        {
            get
            {
                return _ComponentSelectionInstallState;
            }

            set
            {
                _ComponentSelectionInstallState = value;
                OnPropertyChanged("ComponentSelectionInstallState");
            }
        }

        public InstallState InstallationInstallState
        {
            get
            {
                return _InstallationInstallState;
            }

            set
            {
                _InstallationInstallState = value;
                OnPropertyChanged("InstallationInstallState");
            }
        }

        public InstallState EulaInstallState
        {
            get
            {
                return _EulaInstallState;
            }

            set
            {
                _EulaInstallState = value;
                OnPropertyChanged("EulaInstallState");
            }
        }

        public InstallState DoneInstallState
        {
            get
            {
                return _DoneInstallState;
            }

            set
            {
                _DoneInstallState = value;
                OnPropertyChanged("DoneInstallState");
            }
        }

        public InstallState ProgressInstallState
        {
            get
            {
                return _ProgressInstallState;
            }

            set
            {
                _ProgressInstallState = value;
                OnPropertyChanged("ProgressInstallState");
            }
        }

        public string MSIVersion
        {
            get
            {
                return _MsiVersion;
            }

            set
            {
                // Null is ignored, so the last version text stays bound.
                if (value != null)
                {
                    _MsiVersion = value;
                    OnPropertyChanged("MsiVersion");
                }
            }
        }

        public string OperatingSystem
        {
            get
            {
                // Read from OSInfo on every access; the field only keeps the last value.
                _OperatingSystem = OSInfo.Name;
                return _OperatingSystem;
            }
        }

        public string OperatingSystemBit
        {
            get
            {
                // Returns the text 64-bit or 32-bit, based on OSInfo.Is64BitOperatingSystem.
                _OperatingSystemBit = OSInfo.Is64BitOperatingSystem ? "64-bit" : "32-bit";
                return _OperatingSystemBit;
            }
        }

        public string CopyrightMessage
        {
            get
            {
                // Opens and parses the calling assembly's file header on each read, so the text
                // follows that file's link time.
                DateTime lastUpdated = RetrieveLinkerTimestamp();
                // Only the year component of the link time is inserted into the resource format.
                _CopyrightMessage = string.Format(Resources.CopyrightMessage, lastUpdated.Year.ToString());
                return _CopyrightMessage;
            }
        }

        public List<string> Logs
        {
            get
            {
                return logs;
            }
        }

        public ICommand HelpCommand
        {
            get
            {
                return this._HelpCommand;
            }

            set
            {
                if (this._HelpCommand != value)
                {
                    this._HelpCommand = value;
                    this.OnPropertyChanged("HelpCommand");
                }
            }
        }

        public ICommand MinimizeCommand
        {
            get
            {
                return this._MinimizeCommand;
            }

            set
            {
                if (this._MinimizeCommand != value)
                {
                    this._MinimizeCommand = value;
                    this.OnPropertyChanged("MinimizeCommand");
                }
            }
        }

        public ICommand CloseCommand
        {
            get
            {
                return this._CloseCommand;
            }

            set
            {
                if (this._CloseCommand != value)
                {
                    this._CloseCommand = value;
                    this.OnPropertyChanged("CloseCommand");
                }
            }
        }

        /// <summary>
        /// The window, size, cancel and command setters raise PropertyChanged only when the value
        /// actually changes.
        /// </summary>
        public WindowState WindowState
        {
            get
            {
                return this._WindowState;
            }

            set
            {
                if (this._WindowState != value)
                {
                    this._WindowState = value;
                    this.OnPropertyChanged("WindowState");
                }
            }
        }

        public int Width
        {
            get
            {
                return this._Width;
            }

            set
            {
                if (this._Width != value)
                {
                    this._Width = value;
                    this.OnPropertyChanged("Width");
                }
            }
        }

        public int Height
        {
            get
            {
                return this._Height;
            }

            set
            {
                if (this._Height != value)
                {
                    this._Height = value;
                    this.OnPropertyChanged("Height");
                }
            }
        }

        public bool IsUserCancelled
        {
            get
            {
                return this._IsUserCancelled;
            }

            set
            {
                if (this._IsUserCancelled != value)
                {
                    this._IsUserCancelled = value;
                    this.OnPropertyChanged("IsUserCancelled");
                }
            }
        }
        #endregion  Properties

        #region Methods
        /// <summary>
        /// Scans every package in the bundle data and keeps the last one whose Id is Player, Studio
        /// or Moxie, compared ignoring case; if none match, the result is null. For example,
        /// packages Prereq and Studio give Studio.
        /// </summary>
        private Package GetRequestedPackage()
        {

            Package[] packages = this._BootstrapperApplicationData.Data.Packages;

            Package requestedPackage = null;

            for (int i = 0; i < packages.Length; i++)
            {
                if (string.Compare(packages[i].Id, "Player", StringComparison.OrdinalIgnoreCase) == 0 || string.Compare(packages[i].Id, "Studio", StringComparison.OrdinalIgnoreCase) == 0
                    || string.Compare(packages[i].Id, "Moxie", StringComparison.OrdinalIgnoreCase) == 0)
                {
                    // There is no break, so a later match replaces an earlier one.
                    requestedPackage = packages[i];
                }
            }

            return requestedPackage;
        }
        private void CreateLogDirectory()
        {
            // Errors are caught and logged at Error level rather than thrown, so construction
            // continues without the directory.
            string appLogDirectory = _ClientPackage.LogDirectory;
            try
            {
                // Directory.CreateDirectory also creates any missing parent folders.
                if (!Directory.Exists(appLogDirectory))
                    Directory.CreateDirectory(appLogDirectory);
            }
            catch (Exception ex)
            {
                Bootstrapper.Engine.Log(LogLevel.Error, " Could not create logs directory" + appLogDirectory + "\n" + ex.Message);
            }
        }

        private void WriteHelpFiletoLogDirectory()
        {
            // Embedded resource names are matched against the product Id by case-sensitive
            // substring, and the last name containing it wins.
            var resources = Assembly.GetExecutingAssembly().GetManifestResourceNames();
            string resourceName = string.Empty;
            var productId = this.ClientPackage.Id;

            foreach (var resource in resources)
            {
                if (resource.Contains(productId))
                    resourceName = resource;
            }

            // With no matching resource, nothing is written and no error is logged.
            if (!string.IsNullOrEmpty(resourceName))
            {
                try
                {
                    using (var resourceStream = Assembly.GetExecutingAssembly().GetManifestResourceStream(resourceName))
                    {
                        if (resourceStream != null)
                        {
                            string helpFilePath = _ClientPackage.HelpFile;
                            // FileMode.Create overwrites any existing help file at this path.
                            using (var reader = new System.IO.BinaryReader(resourceStream))
                            using (var fileStream = new System.IO.FileStream(helpFilePath, FileMode.Create))
                            using (var writer = new System.IO.BinaryWriter(fileStream))
                            {
                                // The whole resource is read in one call, so its length must fit
                                // in an int.
                                writer.Write(reader.ReadBytes((int)resourceStream.Length));
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    // Failures while opening, reading or writing are logged at Error level and not
                    // rethrown.
                    Bootstrapper.Engine.Log(LogLevel.Error, "Failed to write help file " + _ClientPackage.HelpFile + " exception " + ex.Message);
                }
            }
        }
        /// <summary>
        /// Reads the link time stamped into the PE header of the calling assembly's file and
        /// converts it to local time.
        /// </summary>
        private static DateTime RetrieveLinkerTimestamp()
        {
            string filePath = System.Reflection.Assembly.GetCallingAssembly().Location;

            // In the DOS header, offset 60 holds the file offset where the PE header starts; the
            // 32-bit link timestamp lies 8 bytes past that start, after the 4-byte signature and
            // the 2-byte machine and section count fields.
            const int PeHeaderOffset = 60;
            const int LinkerTimestampOffset = 8;

            // Only the first 2048 bytes are loaded, so the PE header start plus 12 must fall
            // inside them.
            byte[] headerBytes = new byte[2048];
            Stream stream = null;
            try
            {
                stream = new FileStream(filePath, FileMode.Open, FileAccess.Read);
                stream.Read(headerBytes, 0, 2048);

            }
            finally
            {
                // The finally block closes the file even when Read throws.
                if (stream != null)
                {
                    stream.Close();
                }
            }
            int peHeaderStart = BitConverter.ToInt32(headerBytes, PeHeaderOffset);
            // For example, if the value at offset 60 is 128, the timestamp is read as an int at
            // offset 136.
            int linkerTimestamp = BitConverter.ToInt32(headerBytes, (peHeaderStart + LinkerTimestampOffset));

            DateTime dt = new DateTime(1970, 1, 1, 0, 0, 0);
            // The timestamp counts seconds since the Unix epoch, taken here as midnight UTC.
            dt = dt.AddSeconds(linkerTimestamp);
            // Adds only the whole-hour part of the local UTC offset, so +5:30 adds 5 hours and a
            // negative offset subtracts hours.
            dt = dt.AddHours(TimeZone.CurrentTimeZone.GetUtcOffset(dt).Hours);

            return dt;
        }


        /// <summary>
        /// Compares the first two characters of the WMI version string with 10: 10.0.19045 gives
        /// true, while 6.3.9600 gives 6. and false. A version shorter than two characters, such as
        /// the empty result of GetOsVersion, makes Substring throw ArgumentOutOfRangeException.
        /// </summary>
        private bool IsWindows10()
        {
            string osVersion = GetOsVersion();
            string mostSignificantVersion = osVersion.Substring(0, 2);
            return mostSignificantVersion.Equals("10");
        }

        /// <summary>
        /// Queries WMI's root\cimv2 namespace on this machine for Win32_OperatingSystem.Version and
        /// returns the last value found, or an empty string when the query returns no objects.
        /// </summary>
        private string GetOsVersion()
        {
            ManagementScope ms = new ManagementScope("\\\\" + Environment.MachineName + "\\root\\cimv2");
            ObjectQuery ojb = new WqlObjectQuery("SELECT Version FROM Win32_OperatingSystem");
            ManagementObjectSearcher objSearcher = new ManagementObjectSearcher(ms, ojb);
            ManagementObjectCollection ManagementObjCol = objSearcher.Get();

            string osVersion = string.Empty;
            foreach (ManagementObject managementObj in ManagementObjCol)
            {
                // Convert.ToString turns a null property value into an empty string.
                osVersion = Convert.ToString(managementObj["Version"]);
            }

            return osVersion;
        }

        #endregion Methods
    }
}
