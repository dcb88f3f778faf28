/*
 * Keeps the CapsLockOn property at Visible while Caps Lock is toggled on and at Collapsed
 * otherwise. The state is read again on each key-down, preview key-down, keyboard-focus and
 * password-box-focus event, so the value follows the key as the user types.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Daltemex.Moxie.DSConfiguration.Views
{   
    public partial class ClientConfigurationOptions : UserControl
    {
        /// <summary>
        /// Defaults to Collapsed; the change callback is empty, so setting the value has no effect
        /// beyond the property itself.
        /// </summary>
        public static DependencyProperty CapsLockOnProperty = DependencyProperty.Register("CapsLockOn", typeof(Visibility), typeof(ClientConfigurationOptions), new PropertyMetadata(Visibility.Collapsed, CapsLockPropertyChanged));
        public Visibility CapsLockOn
        {
            get { return (Visibility)GetValue(CapsLockOnProperty); }
            set { SetValue(CapsLockOnProperty, value); }
        }

        public ClientConfigurationOptions()
        {
            InitializeComponent();
            this.KeyDown += ClientConfigurationOptions_KeyDown;
            // PreviewKeyDown tunnels down from this control, so it still fires when a child marks
            // the key as handled and KeyDown never bubbles back up.
            this.PreviewKeyDown += ClientConfigurationOptions_PreviewKeyDown;
            this.GotKeyboardFocus += ClientConfigurationOptions_GotKeyboardFocus;
        }

        static void CapsLockPropertyChanged(DependencyObject dependencyObject, DependencyPropertyChangedEventArgs args)
        {
        }

        void ClientConfigurationOptions_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            CheckCapsLockStatus();
        }

        void ClientConfigurationOptions_GotKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            CheckCapsLockStatus();
        }

        void ClientConfigurationOptions_KeyDown(object sender, KeyEventArgs e)
        {
            CheckCapsLockStatus();
        }

        void PasswordBox_GotFocus(object sender, RoutedEventArgs e)
        {
            CheckCapsLockStatus();
        }

        void CheckCapsLockStatus()
        {
            // GetKeyStates returns flags, and the comparison below needs exactly Toggled: Caps
            // Lock on and not held gives Visible, while Toggled together with Down gives
            // Collapsed.
            var capsLockState = Keyboard.GetKeyStates(Key.Capital);
            if (capsLockState == KeyStates.Toggled)
            {
                CapsLockOn = Visibility.Visible;
            }
            else
            {
                CapsLockOn = Visibility.Collapsed;
            }
        }
    }
}
