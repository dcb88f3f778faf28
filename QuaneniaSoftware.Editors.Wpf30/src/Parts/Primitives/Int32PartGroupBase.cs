using System.Diagnostics.CodeAnalysis;
using System.Windows;
using System.Windows.Automation;
using System.Windows.Automation.Peers;
using QuaneniaSoftware.Windows.Controls.Editors.Primitives;
using QuaneniaSoftware.Windows.Data;


namespace QuaneniaSoftware.Windows.Controls.Editors.Parts.Primitives {

	/// <summary>
	/// Represents a grouping of parts for rendering an integer value.
	/// </summary>
	/// <typeparam name="T">The data type of the primitive value.</typeparam>
    public class Int32PartGroupBase<T> : RangeTypeSpecificPartGroupBase<T> {

        [SuppressMessage("Microsoft.Design", "CA1000:DoNotDeclareStaticMembersOnGenericTypes")]
        public static readonly DependencyProperty ExportFormatProperty = DependencyProperty.Register("ExportFormat", typeof(string), typeof(Int32PartGroupBase<T>), new FrameworkPropertyMetadata(null, new PropertyChangedCallback(Int32PartGroupBase<T>.OnExportFormatChanged)), new ValidateValueCallback(Int32PartGroupBase<T>.ValidateFormat));
        [SuppressMessage("Microsoft.Design", "CA1000:DoNotDeclareStaticMembersOnGenericTypes")]
        public static readonly DependencyProperty FormatProperty = Int32PartBase<T>.FormatProperty.AddOwner(typeof(Int32PartGroupBase<T>));
        [SuppressMessage("Microsoft.Design", "CA1000:DoNotDeclareStaticMembersOnGenericTypes")]
        public static readonly DependencyProperty StepValueProperty = Int32PartBase<T>.StepValueProperty.AddOwner(typeof(Int32PartGroupBase<T>));

        private static void OnExportFormatChanged(DependencyObject d, DependencyPropertyChangedEventArgs e) {
            Int32PartGroupBase<T> part = d as Int32PartGroupBase<T>;
            if (part != null) {
                AutomationPeer peer = UIElementAutomationPeer.FromElement(part);
                if (peer != null)
                    peer.InvalidatePeer();
            }
        }

        private static bool ValidateFormat(object value) {
            return Int32Helper.IsValidFormat(value as string);
        }

        /// <summary>
        /// Initializes a new instance of the Int32PartGroupBase class.
        /// </summary>
        public Int32PartGroupBase() {
        }

        /// <summary>
        /// Gets or sets the value format used by <see cref="TypeSpecificPartGroupBase&lt;T&gt;.ConvertFromString"/> and <see cref="TypeSpecificPartGroupBase&lt;T&gt;.ConvertToString"/> to convert between <see cref="System.String"/> and <see cref="System.Int32"/>.
        /// </summary>
        /// <value>If there is not explicit value set, the <see cref="Int32PartGroup.Format"/> setting will be used when exporting the value.</value>
        /// <remarks>The value will be formatted according to the <see cref="Int32PartBase&lt;T&gt;.Format"/> format string and format string rules.</remarks>
        public string ExportFormat {
            get { return (string)GetValue(Int32PartGroupBase<T>.ExportFormatProperty); }
            set { SetValue(Int32PartGroupBase<T>.ExportFormatProperty, value); }
        }

        /// <summary>
        /// Gets the export format, falling back to the <see cref="Format"/> when no export format is set.
        /// </summary>
        internal string ExportFormatResolved {
            get {
                string exportFormat = this.ExportFormat;
                if (string.IsNullOrEmpty(exportFormat))
                    return this.Format;

                return exportFormat;
            }
        }

        /// <summary>
        /// Gets or sets the value format.
        /// </summary>
        /// <remarks>The value will be formatted according to the <see cref="Int32Part.Format"/> format string and format string rules.</remarks>
        public string Format {
            get { return (string)GetValue(Int32PartGroupBase<T>.FormatProperty); }
            set { SetValue(Int32PartGroupBase<T>.FormatProperty, value); }
        }

		/// <summary>
		/// Gets or sets how much a defaulted click on a decrement or increment button in a spinner changes the value.
		/// </summary>
		public int StepValue {
			get { return (int)GetValue(Int32PartGroupBase<T>.StepValueProperty); }
			set { SetValue(Int32PartGroupBase<T>.StepValueProperty, value); }
		}
	}
}
