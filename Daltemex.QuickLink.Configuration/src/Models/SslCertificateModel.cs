/*
 * Holds a certificate's display name and serial number as a selectable item for the site model.
 * Each setter raises PropertyChanged only when the value actually differs, so assigning the same
 * value triggers no refresh in bound views.
 */
using Daltemex.QuickLink.Configuration.Helpers;

namespace Daltemex.QuickLink.Configuration.Models
{
    public class SslCertificateModel : NotificationObject
    {
        private string _name;
        public string Name
        {
            get
            {
                return _name;
            }
            set
            {
                if (_name != value)
                {
                    _name = value;
                    RaisePropertyChanged(() => Name);
                }
            }
        }

        private string _serialNumber;
        public string SerialNumber
        {
            get
            {
                return _serialNumber;
            }
            set
            {
                if (_serialNumber != value)
                {
                    _serialNumber = value;
                    RaisePropertyChanged(() => SerialNumber);
                }
            }
        }
    }
}
