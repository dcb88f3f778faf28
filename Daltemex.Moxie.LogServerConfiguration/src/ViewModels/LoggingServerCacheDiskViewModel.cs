/*
 * Backs the wizard page where the log server cache folder and its disk space percentage are
 * chosen, writing both straight into the shared ConfigOptions as they are set. The constructor
 * takes one snapshot of the logical disk data, loads the two values from the options and computes
 * the byte amount the percentage stands for. Disk figures come from the first disk whose name is a
 * prefix of the cache path, and DiskBytesConverter turns them into display text. The page can move
 * on only when the cache folder exists.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using Daltemex.Controls.Converters;
using Daltemex.Diagnostics;
using Daltemex.Moxie.ContentLogging.Configuration.Model;
using Daltemex.Moxie.ContentLogging.Configuration.Utilities;
using Daltemex.Moxie.ContentLogging.Configuration.Properties;
using Daltemex.Moxie.Diagnostics;
using Daltemex.Moxie.LogServer;

namespace Daltemex.Moxie.ContentLogging.Configuration.ViewModels {
    public class LoggingServerCacheDiskViewModel : ViewModelBase {
        #region Private members

        LogServerProtocol _communicationProtocol;
        int _diskSpaceExclusiveCeilingPercentage;
        string _loggingServerName;
        int _loggingServerPortNumber;
        string _percentRemaining;
        string _totalFreeSpace;
        string _totalHardDisk;
	    IList<LogicalDiskInformation> hardDisks;

        #endregion Private members

        #region Public properties

        public int DiskSpaceExclusiveCeilingPercentage {
            get {
                return _diskSpaceExclusiveCeilingPercentage;
            }

            // Writes through to LogServerMinDiskSpace and raises a notification with String.Empty,
            // which under the INotifyPropertyChanged convention refreshes every bound property; it
            // does not recompute PercentRemaining.
            set {
                _diskSpaceExclusiveCeilingPercentage = value;
                _configOptions.LogServerMinDiskSpace = value;
                NotifyPropertyChanged ( String.Empty );
            }
        }

        public string LogServerCacheLocation {
            get {
                return _logServerCacheLocation;
            }

            // Also written through to the options at once, with no existence check; that check is
            // left to IsNextButtonAllowed.
            set {
                _logServerCacheLocation = value;
                _configOptions.LogServerCacheLocation = value;
                NotifyPropertyChanged ( String.Empty );
            }
        }

        public string PercentRemaining {
            get {
                return _percentRemaining;
            }

            set {
                // The stored text is the input wrapped in the LogServerPrecent resource format, so
                // the getter does not return the value that was assigned.
                _percentRemaining = string.Format ( System.Globalization.CultureInfo.InvariantCulture , Resources.LogServerPrecent , value );
                NotifyPropertyChanged ( "PercentRemaining" );
            }
        }

        public string TotalDiskSpace {
            get {
                return _totalHardDisk;
            }

            set {
                _totalHardDisk = value;
                NotifyPropertyChanged ( "TotalDiskSpace" );
            }
        }

        public string TotalFreeSpace {
            get {
                return _totalFreeSpace;
            }

            set {
                _totalFreeSpace = value;
                NotifyPropertyChanged ( "TotalFreeSpace" );
            }
        }

        #endregion Public properties

        #region Private properties
		/// <summary>
		/// Field initializers run before the constructor body, so the options object is ready when
		/// the constructor reads from it.
		/// </summary>
		ConfigOptions _configOptions = ConfigOptions.ConfigurationOptions;
		string _logServerCacheLocation = string.Empty;
        #endregion Private properties

        #region Public methods

        public LoggingServerCacheDiskViewModel () {
            // Disk data must be loaded first, because the percentage calculation below iterates
            // hardDisks.
            UpdateHardDiskInfo ();

            // Loading the two values through their setters writes the same values back into the
            // options and raises the notifications.
            LogServerCacheLocation = _configOptions.LogServerCacheLocation;

            DiskSpaceExclusiveCeilingPercentage = _configOptions.LogServerMinDiskSpace;

            CalculatePercentageRemaining ( ( ulong ) DiskSpaceExclusiveCeilingPercentage );
        }

        /// <summary>
        /// Only the first disk whose name is a case-insensitive prefix of the cache location is
        /// used, so list order decides between overlapping names; null entries are skipped.
        /// </summary>
        public void CalculatePercentageRemaining ( ulong percent ) {
            foreach ( var lD in this.hardDisks ) {
                if ( lD == null )
                    continue;

                if ( LogServerCacheLocation.StartsWith ( lD.Name , StringComparison.OrdinalIgnoreCase ) ) {
                    DiskBytesConverter converter = new DiskBytesConverter ();

                    try {
                        var bytes = lD.Size ?? 0;

                        // Multiplying before dividing keeps precision in integer math: a 999 byte
                        // disk at 10 percent gives 9990 / 100 = 99, whereas dividing first would
                        // give 9 * 10 = 90.
                        var bytesAvailable = bytes * percent / 100;
                        PercentRemaining = converter.Convert ( bytesAvailable.ToString () , typeof ( string ) , null , CultureInfo.InvariantCulture ).ToString ();

                        break;
                    }
                    catch ( Exception ex ) {
                        if ( ex is OutOfMemoryException )
                            throw;

                        TotalDiskSpace = ( lD.Size ?? 0 ).ToString ( CultureInfo.InvariantCulture );
                        TotalFreeSpace = ( lD.FreeSpace ?? 0 ).ToString ( CultureInfo.InvariantCulture );

                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Works from the disk list captured at construction; it refreshes the displayed totals and
        /// then recomputes the percentage amount for the current location.
        /// </summary>
        public void GetHardDiskInformation () {
            foreach ( var lD in this.hardDisks ) {
                if ( lD == null )
                    continue;

                if ( LogServerCacheLocation.StartsWith ( lD.Name , StringComparison.OrdinalIgnoreCase ) ) {
                    DiskBytesConverter converter = new DiskBytesConverter ();
                    try {
                        TotalDiskSpace = converter.Convert ( ( lD.Size ?? 0 ).ToString () , typeof ( string ) , null , CultureInfo.InvariantCulture ).ToString ();
                        TotalFreeSpace = converter.Convert ( ( lD.FreeSpace ?? 0 ).ToString () , typeof ( string ) , null , CultureInfo.InvariantCulture ).ToString ();

                        break;
                    }
                    catch ( Exception ex ) {
                        if ( ex is OutOfMemoryException )
                            throw;

                        TotalDiskSpace = ( lD.Size ?? 0 ).ToString ( CultureInfo.InvariantCulture );
                        TotalFreeSpace = ( lD.FreeSpace ?? 0 ).ToString ( CultureInfo.InvariantCulture );

                        break;
                    }
                }
            }

            CalculatePercentageRemaining ( ( ulong ) DiskSpaceExclusiveCeilingPercentage );
        }

        public override bool IsNextButtonAllowed () {
            // Directory.Exists is checked on every call, so a folder removed after it was chosen
            // blocks the next step again.
            return !String.IsNullOrEmpty ( LogServerCacheLocation ) && Directory.Exists ( LogServerCacheLocation );
        }

        void UpdateHardDiskInfo () {
            ComputerDiagnostics.TryGetAllDiskInformation ( out this.hardDisks );
        }

        #endregion Private methods
    }
}
