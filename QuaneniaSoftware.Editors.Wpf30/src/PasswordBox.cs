using System;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Security;
using System.Security.Permissions;
using System.Windows;
using System.Windows.Automation.Peers;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Threading;
using QuaneniaSoftware.Windows.Controls.Editors.Automation.Peers;
using QuaneniaSoftware.Windows.Controls.Editors.Primitives;
using QuaneniaSoftware.Windows;

namespace QuaneniaSoftware.Windows.Controls.Editors
{
    /// <summary>Represents a text box control that allows password text to be entered and viewed.</summary>
    /// <remarks>
    /// Refer to <see cref="System.Windows.Controls.PasswordBox"/> for details on how to store and use the value in the
    /// Password property.
    /// </remarks>
	public class PasswordBox : TextBoxBase, IDisposable
	{
		
        #region Static Members
        
        #region PasswordChanged Event Registration

        /// <summary>Identifies the <see cref="PasswordChanged"/> routed event.</summary>
        public static readonly RoutedEvent PasswordChangedEvent = EventManager.RegisterRoutedEvent("PasswordChanged", RoutingStrategy.Bubble, typeof(EventHandler<SecureStringPropertyChangedRoutedEventArgs>), typeof(PasswordBox));

        /// <summary>Occurs when the Password property is changed.</summary>
        [Description("Occurs when the Password property is changed.")]
        public event EventHandler<SecureStringPropertyChangedRoutedEventArgs> PasswordChanged { add { AddHandler(PasswordChangedEvent, value); } remove { RemoveHandler(PasswordChangedEvent, value); } }
            
        #endregion
        
        #region PasswordChanging Event Registration

        /// <summary>Identifies the <see cref="PasswordChanging"/> routed event.</summary>
        public static readonly RoutedEvent PasswordChangingEvent = EventManager.RegisterRoutedEvent("PasswordChanging", RoutingStrategy.Bubble, typeof(EventHandler<SecureStringPropertyChangingRoutedEventArgs>), typeof(PasswordBox));

        /// <summary>Occurs when the Password property is changing.</summary>
        [Description("Occurs when the Password property is changing.")]
        public event EventHandler<SecureStringPropertyChangingRoutedEventArgs> PasswordChanging { add { AddHandler(PasswordChangingEvent, value); } remove { RemoveHandler(PasswordChangingEvent, value); } }

        #endregion
        
        [SuppressMessage("Microsoft.Performance", "CA1810:InitializeReferenceTypeStaticFieldsInline")]
        static PasswordBox() {
		    MaxLengthProperty = System.Windows.Controls.PasswordBox.MaxLengthProperty.AddOwner(typeof(PasswordBox), new FrameworkPropertyMetadata(0));
		    PasswordCharProperty = System.Windows.Controls.PasswordBox.PasswordCharProperty.AddOwner(typeof(PasswordBox), new FrameworkPropertyMetadata((char)42, new PropertyChangedCallback(OnPasswordCharPropertyChanged)));
		    PasswordGeometryProperty = DependencyProperty.Register("PasswordGeometry", typeof(Geometry), typeof(PasswordBox), new FrameworkPropertyMetadata(null, new PropertyChangedCallback(OnPasswordGeometryPropertyChanged)));
		    PasswordIndicatorTypeProperty = DependencyProperty.Register("PasswordIndicatorType", typeof(IndicatorType), typeof(PasswordBox), new FrameworkPropertyMetadata(IndicatorType.Geometry, new PropertyChangedCallback(OnPasswordIndicatorTypePropertyChanged)));

            FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(typeof(PasswordBox), new FrameworkPropertyMetadata(typeof(PasswordBox)));	    
    	    IsReadOnlyProperty.OverrideMetadata(typeof(PasswordBox), new FrameworkPropertyMetadata(false, OnIsReadOnlyChanged));
		}

        /// <summary>Called when the value of the <see cref="QuaneniaSoftware.Windows.Controls.Editors.Primitives.TextBoxBase.IsReadOnly"/> property is changed.</summary>
        /// <param name="d">The <see cref="DependencyObject"/> instance.</param>
        /// <param name="e">A <see cref="DependencyPropertyChangedEventArgs"/> that contains the event data.</param>
        private static void OnIsReadOnlyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e) {
            PasswordBox control = d as PasswordBox;
            if (control != null) {
                PasswordBoxAutomationPeer automationPeer = UIElementAutomationPeer.FromElement(control) as PasswordBoxAutomationPeer;
                if (automationPeer != null) automationPeer.OnIsReadOnlyChanged((bool)e.OldValue, (bool)e.NewValue);
            }
        }
        
        /// <summary>Called when the value of the <see cref="PasswordChar"/> property is changed.</summary>
        /// <param name="d">The <see cref="DependencyObject"/> instance.</param>
        /// <param name="e">A <see cref="DependencyPropertyChangedEventArgs"/> that contains the event data.</param>
        private static void OnPasswordCharPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e) {
            PasswordBox control = d as PasswordBox;
            if (control != null) {
                if (control.PasswordIndicatorType == IndicatorType.Character) control.UpdateTextView();
            }
        }
        
        /// <summary>Called when the value of the <see cref="PasswordGeometry"/> property is changed.</summary>
        /// <param name="d">The <see cref="DependencyObject"/> instance.</param>
        /// <param name="e">A <see cref="DependencyPropertyChangedEventArgs"/> that contains the event data.</param>
        private static void OnPasswordGeometryPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e) {
            PasswordBox control = d as PasswordBox;
            if (control != null) {
                if (control.PasswordIndicatorType == IndicatorType.Geometry) control.UpdateTextView();
            }
        }
        
        /// <summary>Called when the value of the <see cref="PasswordIndicatorType"/> property is changed.</summary>
        /// <param name="d">The <see cref="DependencyObject"/> instance.</param>
        /// <param name="e">A <see cref="DependencyPropertyChangedEventArgs"/> that contains the event data.</param>
        private static void OnPasswordIndicatorTypePropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e) {
            PasswordBox control = d as PasswordBox;
            if (control != null) control.UpdateTextView();
        }

		#endregion

        #region Instance Fields

        private SecureString password = new SecureString();

        #endregion

        #region Constructor
        
        /// <summary>
        /// Initializes a new instance of the <see cref="PasswordBox"/> class.
        /// </summary>
        public PasswordBox() : base() {
            UpdateTextView();
        }
        
        #endregion
        
        #region Methods

        /// <summary>Called when a replacement of text is requested.</summary>
        /// <param name="startIndex">The starting index in the current selection.</param>
        /// <param name="length">The length of the region of selected text that will be replaced.</param>
        /// <param name="text">The new text that is replacing the selected text.</param>
        /// <returns>
        /// <c>true</c> if the replacement was performed; otherwise <c>false</c>.
        /// </returns>
        protected override bool ReplaceText(int startIndex, int length, string text) {
            if (IsDisposed) throw new ObjectDisposedException(ExceptionStringTable.PasswordBoxHasBeenDisposed);

            // Short circuit if read-only
            if (IsReadOnly) return false;
            
            // Validate
            if (startIndex < 0) {
                length += startIndex;
                startIndex = 0;
            }
            if (length < 0) length = 0;

            using (var securePassword = SecurePassword) {
                // Delete the range that is being replaced
                if ((securePassword.Length > 0) && (startIndex < securePassword.Length) && (length != 0)) {
                    int endIndex = Math.Min(startIndex + length, securePassword.Length) - 1;
                    for (int i = endIndex; i >= startIndex; i--) securePassword.RemoveAt(i);
                }

                // Insert the characters one by one limited by the max length
                int insertCount = 0;
                if (!String.IsNullOrEmpty(text)) {
                    int insertIndex = Math.Min(startIndex, securePassword.Length);
                    for (int textIndex = 0; textIndex < text.Length; textIndex++) {
                        // Short circuit if password is full
                        if ((MaxLength != 0) && (securePassword.Length >= MaxLength)) break;

                        insertCount++;
                        securePassword.InsertAt(insertIndex++, text[textIndex]);
                    }
                }

                // Apply the new password and move the caret
                if (this.ReplaceText(securePassword)) SetCaretIndex(GetNextCaretIndex(startIndex, insertCount));
            }
            
            return true;
        }

        #region Object Overrides

        /// <summary>
        /// Releases the unmanaged resource used by a <see cref="PasswordBox"/> and optionally releases the 
        /// managed resources.
        /// </summary>
        /// <param name="disposing"><c>true</c> to release both managed and unmanaged resources; <c>false</c> to release only unmanaged resources.</param>
        protected virtual void Dispose(bool disposing)
        {
			if (IsDisposed) return;

			// Dispose and remove the password
            IsDisposed = true;
            password.Dispose();
            password = null;
		}
	
        /// <summary>Releases all resources used by this instance.</summary>
        public void Dispose() {
            // Do not change this code.  Put cleanup code in Dispose(bool disposing) above.
            Dispose(true);
            System.GC.SuppressFinalize(this);
        }
        
        /// <summary>Gets a value indicating whether the resources for this instance have been released.</summary>
        protected bool IsDisposed { get; private set; }

        /// <summary>
        /// Finalizes the <c>PasswordBox</c>.
        /// </summary>
        ~PasswordBox() {
            // Do not change this code.  Put cleanup code in Dispose(bool disposing) above.
            Dispose(false);
        }
        
        #endregion

        #region Framework Overrides

        /// <summary>Returns the automation peer for the editor.</summary>
        /// <returns>The automation peer for the editor.</returns>
        protected override AutomationPeer OnCreateAutomationPeer() {
            return new PasswordBoxAutomationPeer(this);
        }
        
        /// <summary>Raises the <see cref="PasswordChanged"/> event.</summary>
        /// <param name="e">A <see cref="SecureStringPropertyChangedRoutedEventArgs"/> that contains the event data.</param>
        protected virtual void OnPasswordChanged(SecureStringPropertyChangedRoutedEventArgs e) {
            this.RaiseEvent(e);
        }

        /// <summary>Raises the <see cref="PasswordChanging"/> event.</summary>
        /// <param name="e">A <see cref="SecureStringPropertyChangingRoutedEventArgs"/> that contains the event data.</param>
        protected virtual void OnPasswordChanging(SecureStringPropertyChangingRoutedEventArgs e) {
            this.RaiseEvent(e);
        }

        /// <summary>Updates the text view.</summary>
        protected sealed override void UpdateTextView() {
            if (PasswordIndicatorType == IndicatorType.Character) {
                TextView = new PasswordView(this.FontFamily, this.FontSize, this.FontStyle, this.FontWeight, this.Foreground, this.password.Length, this.PasswordChar);
            }
            else {
                TextView = new PasswordView(this.FontFamily, this.FontSize, this.FontStyle, this.FontWeight, this.Foreground, this.password.Length, this.PasswordGeometry);
            }
        }

        #endregion

        #endregion

        #region Properties

        /// <summary>Gets or sets the maximum number of characters that can be entered into the control.</summary>
        public int MaxLength {
            get { return (int)GetValue(MaxLengthProperty); }
            set { SetValue(MaxLengthProperty, value); }
        }
        /// <summary>Identifies the <see cref="MaxLength"/> dependency property.</summary>
        public static readonly DependencyProperty MaxLengthProperty;
        
        /// <summary>Gets or sets the password.</summary>
        public string Password {
            [SecurityCritical, SecurityPermission(SecurityAction.LinkDemand, Flags = SecurityPermissionFlag.UnmanagedCode)]
            get {
                if (IsDisposed) throw new ObjectDisposedException(ExceptionStringTable.PasswordBoxHasBeenDisposed);
                using (SecureString secureString = this.SecurePassword) {
                    IntPtr password = System.Runtime.InteropServices.Marshal.SecureStringToBSTR(secureString);
                    try {
                        return System.Runtime.InteropServices.Marshal.PtrToStringUni(password);
                    }
                    finally {
                        System.Runtime.InteropServices.Marshal.ZeroFreeBSTR(password);
                    }
                }
            }
            [SecurityCritical]
            set {
                if (IsDisposed) throw new ObjectDisposedException(ExceptionStringTable.PasswordBoxHasBeenDisposed);
                if (value == null) value = string.Empty;
                using (SecureString password = new SecureString()) {
                    for (int i = 0; i < value.Length; i++) password.AppendChar(value[i]);
                    SecurePassword = password;
                }
            }
        }
        
        /// <summary>Gets or sets the character to use when <see cref="PasswordIndicatorType"/> is <see cref="IndicatorType.Character"/>.</summary>
        public char PasswordChar {
            get { return (char)GetValue(PasswordCharProperty); }
            set { SetValue(PasswordCharProperty, value); }
        }
        /// <summary>Identifies the <see cref="PasswordChar"/> dependency property.</summary>
        public static readonly DependencyProperty PasswordCharProperty;
        
        /// <summary>Gets or sets the <see cref="Geometry"/> to use when <see cref="PasswordIndicatorType"/> is <see cref="IndicatorType.Geometry"/>.</summary>
        /// <value>The <see cref="Geometry"/> to use when <see cref="PasswordIndicatorType"/> is <see cref="IndicatorType.Geometry"/>.</value>
        public Geometry PasswordGeometry {
            get { return (Geometry)GetValue(PasswordGeometryProperty); }
            set { SetValue(PasswordGeometryProperty, value); }
        }
        /// <summary>Identifies the <see cref="PasswordGeometry"/> dependency property.</summary>
        public static readonly DependencyProperty PasswordGeometryProperty;
        
        /// <summary>Gets or sets the <see cref="IndicatorType"/> of indicator that will be used to display the password.</summary>
        /// <value>The <see cref="IndicatorType"/> of indicator that will be used to display the password.</value>
        public IndicatorType PasswordIndicatorType {
            get { return (IndicatorType)GetValue(PasswordIndicatorTypeProperty); }
            set { SetValue(PasswordIndicatorTypeProperty, value); }
        }
        /// <summary>Identifies the <see cref="PasswordIndicatorType"/> dependency property.</summary>
        public static readonly DependencyProperty PasswordIndicatorTypeProperty;

        /// <summary>Gets or sets the underlying secure password.</summary>
        public SecureString SecurePassword {
            get {
                if (IsDisposed) throw new ObjectDisposedException(ExceptionStringTable.PasswordBoxHasBeenDisposed);
                return this.password.Copy();
            }
            private set {
                if (IsDisposed) throw new ObjectDisposedException(ExceptionStringTable.PasswordBoxHasBeenDisposed);
                this.ReplaceText(value);
            }
        }
        
        /// <summary>Replaces the password, raising the changing and changed events.</summary>
        /// <param name="value">A new <see cref="SecureString"/> value intended for this instance.</param>
        /// <returns><c>true</c> if the change succeeded; <c>false</c> otherwise.</returns>
        private bool ReplaceText(SecureString value) {
            // Raise PasswordChanging event
            var e = new SecureStringPropertyChangingRoutedEventArgs(PasswordChangingEvent, this.password, value) { Source = this };
            this.OnPasswordChanging(e);

            // Verify that the event succeeded
            if (e.Cancel) return false;

            // Assign the new password
            password = e.NewValue != null ? e.NewValue.Copy() : new SecureString();

            // Update the text view
            UpdateTextView();

            // Raise PasswordChanged event
            this.OnPasswordChanged(new SecureStringPropertyChangedRoutedEventArgs(PasswordChangedEvent, e.OldValue, e.NewValue) { Source = this });

            return true;
        }

		#endregion
    }
}
