/*
 * A status bar control that shows data server, SQL database, license, permission, user and
 * dedicated data pipe state through dependency properties. The constructor makes the control its
 * own DataContext so its XAML binds to these properties, then resets them to a not-connected
 * state. Callers update the properties and call UpdateDedicatedDatePipeStatusDetails to show or
 * hide the pipe details panel.
 */
using System.Windows;
using System.Windows.Controls;
using Daltemex.Studio.Properties;

namespace Daltemex.Studio
{
    public partial class StudioConnectionStatus : UserControl
    {
        public static readonly DependencyProperty DedicatedDataPipePortProperty =
            DependencyProperty.Register("DedicatedDataPipePort", typeof(string),
                typeof(StudioConnectionStatus), new UIPropertyMetadata(string.Empty));

        /// <summary>
        /// Registered as "IsConnected" but wrapped by IsDataServerConnected, so both names refer to
        /// one value; its default of null is replaced by false in the constructor.
        /// </summary>
        public static readonly DependencyProperty IsConnectedProperty = DependencyProperty.Register("IsConnected",
            typeof(bool?), typeof(StudioConnectionStatus), new UIPropertyMetadata(null));

        public static readonly DependencyProperty IsConnectedToDedicatedDataPipeProperty =
            DependencyProperty.Register("IsConnectedToDedicatedDataPipe", typeof(bool),
                typeof(StudioConnectionStatus), new UIPropertyMetadata(false));

        /// <summary>
        /// Defaults to true, unlike the other nullable flags, which default to null.
        /// </summary>
        public static readonly DependencyProperty IsLicensedProperty = DependencyProperty.Register("IsLicensed",
            typeof(bool?), typeof(StudioConnectionStatus), new UIPropertyMetadata(true));

        public static readonly DependencyProperty IsSqlServerConnectedProperty =
            DependencyProperty.Register("IsSqlServerConnected", typeof(bool?),
                typeof(StudioConnectionStatus), new UIPropertyMetadata(null));

        /// <summary>
        /// The default text is read from the resources once, when the type's static fields are
        /// initialised.
        /// </summary>
        public static readonly DependencyProperty ServerStatusProperty =
            DependencyProperty.Register("ServerStatus", typeof(string),
                typeof(StudioConnectionStatus), new UIPropertyMetadata(Properties.Resources.DataServerNotConnected));

        public static readonly DependencyProperty SqlServerStatusProperty =
            DependencyProperty.Register("SqlServerStatus", typeof(string),
                typeof(StudioConnectionStatus), new UIPropertyMetadata(Properties.Resources.SqlDatabaseNotConnected));

        public static readonly DependencyProperty UsePermissionsProperty =
            DependencyProperty.Register("UsePermissions", typeof(bool?),
                typeof(StudioConnectionStatus), new UIPropertyMetadata(null));

        public static readonly DependencyProperty UserNameProperty =
            DependencyProperty.Register("UserName", typeof(string),
                typeof(StudioConnectionStatus), new UIPropertyMetadata(string.Empty));

        public StudioConnectionStatus()
        {
            InitializeComponent();
            // Setting DataContext here means a binding placed on this control from outside
            // resolves against the control, not the parent's data context.
            DataContext = this;

            IsDataServerConnected = false;
            IsSqlServerConnected = false;
            UsePermissions = false;
            // Goes through the prefixing setter, so the shown text is the User resource, then ": "
            // and "User".
            UserName = "User";

            // Shows the not-connected text to match IsDataServerConnected being false;
            // callers must set both to keep them in step.
            ServerStatus = Properties.Resources.DataServerNotConnected;
            SqlServerStatus = Properties.Resources.SqlDatabaseNotConnected;
        }

        public string DedicatedDataPipePort
        {
            get => GetValue(DedicatedDataPipePortProperty) as string;
            set => SetValue(DedicatedDataPipePortProperty, value);
        }

        /// <summary>
        /// Non-nullable, defaulting to false, and the constructor leaves it at that default.
        /// </summary>
        public bool IsConnectedToDedicatedDataPipe
        {
            get => (bool)GetValue(IsConnectedToDedicatedDataPipeProperty);
            set => SetValue(IsConnectedToDedicatedDataPipeProperty, value);
        }

        public bool? IsDataServerConnected
        {
            get => (bool?)GetValue(IsConnectedProperty);
            set => SetValue(IsConnectedProperty, value);
        }

        public bool? IsLicensed
        {
            get => (bool?)GetValue(IsLicensedProperty);
            set => SetValue(IsLicensedProperty, value);
        }

        public bool? IsSqlServerConnected
        {
            get => (bool?)GetValue(IsSqlServerConnectedProperty);
            set => SetValue(IsSqlServerConnectedProperty, value);
        }

        public string ServerStatus
        {
            get => (string)GetValue(ServerStatusProperty);
            set => SetValue(ServerStatusProperty, value);
        }

        public string SqlServerStatus
        {
            get => (string)GetValue(SqlServerStatusProperty);
            set => SetValue(SqlServerStatusProperty, value);
        }

        public bool? UsePermissions
        {
            get => (bool?)GetValue(UsePermissionsProperty);
            set => SetValue(UsePermissionsProperty, value);
        }

        public string UserName
        {
            get => (string)GetValue(UserNameProperty);
            // The stored value includes the prefix: setting "admin" stores the User resource
            // followed by ": admin", and reading it back returns that whole string, so writing the
            // read value again doubles the prefix.
            set => SetValue(UserNameProperty, Properties.Resources.User + ": " + value);
        }

        /// <summary>
        /// Only switches the details element named in the XAML between Visible and Collapsed; it
        /// does not touch IsConnectedToDedicatedDataPipe or the port.
        /// </summary>
        public void UpdateDedicatedDatePipeStatusDetails(bool isVisible)
        {
            if (isVisible)
            {
                _dedicatedDataPipeDetails.Visibility = Visibility.Visible;
            }
            else
            {
                _dedicatedDataPipeDetails.Visibility = Visibility.Collapsed;
            }
        }
    }
}
