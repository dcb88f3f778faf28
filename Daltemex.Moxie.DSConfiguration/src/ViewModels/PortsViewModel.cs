/*
 * Holds the port settings page: a page title, the data server port, whether a dedicated data pipe
 * is used, and that pipe's port. Each value raises a change notice through the base class only
 * when it changes.
 */
using System.Windows;

namespace Daltemex.Moxie.DSConfiguration.ViewModels
{
    public sealed class PortsViewModel : DSConfigurationViewModel
    {
        private string _pageTitle;
        private int _dataServerPort;
        private bool _dedicatedDataPipeIsUsed;
        private int _dedicatedDataPipePort;

        public string PageTitle
        {
            get { return _pageTitle; }
            set
            {
                if (_pageTitle != value)
                {
                    _pageTitle = value;
                    OnPropertyChanged("PageTitle");
                }
            }
        }

        /// <summary>
        /// Any int is accepted with no range check; it starts at 0.
        /// </summary>
        public int DataServerPort
        {
            get { return _dataServerPort; }
            set
            {
                if (_dataServerPort != value)
                {
                    _dataServerPort = value;
                    OnPropertyChanged("DataServerPort");
                }
            }
        }

        public bool DedicatedDataPipeIsUsed
        {
            get { return _dedicatedDataPipeIsUsed; }
            set
            {
                if (_dedicatedDataPipeIsUsed != value)
                {
                    _dedicatedDataPipeIsUsed = value;
                    OnPropertyChanged("DedicatedDataPipeIsUsed");
                }
            }
        }

        /// <summary>
        /// Kept and bound whether or not DedicatedDataPipeIsUsed is set, and changing that flag
        /// never alters this value.
        /// </summary>
        public int DedicatedDataPipePort
        {
            get { return _dedicatedDataPipePort; }
            set
            {
                if (_dedicatedDataPipePort != value)
                {
                    _dedicatedDataPipePort = value;
                    OnPropertyChanged("DedicatedDataPipePort");
                }
            }
        }
    }
}
