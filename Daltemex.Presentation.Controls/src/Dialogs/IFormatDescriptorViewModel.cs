using System.Collections.Generic;
using System.ComponentModel;
using Daltemex.Presentation.Data;

namespace Daltemex.Presentation.Controls.Dialogs
{
    /// <summary>
    /// View model for the data format dialog. It raises PropertyChanged so the sample output can
    /// refresh while the format is being edited.
    /// </summary>
    public interface IFormatDescriptorViewModel : INotifyPropertyChanged
	{
		/// <summary>
		/// Gets the data format kind.
		/// </summary>
		DataFormatDescriptorKind DataFormatKind { get; }

        /// <summary>
        /// The sample value that will be used as the output value when a string format is applied
        /// </summary>
        string SampleDisplayValue { get; set; }

        /// <summary>
        /// The sample value that will be input into the string format controller
        /// </summary>
        string SampleSourceValue { get; set; }

		/// <summary>
		/// Gets the format descriptor.
		/// </summary>
		FormatDescriptor GetFormatDescriptor();

		/// <summary>
		/// Closes this instance.
		/// </summary>
		void Close();

		/// <summary>
		/// Gets the additional custom formats.
		/// </summary>
		IList<string> AdditionalCustomFormats { get; }

		/// <summary>
		/// Gets or sets a value indicating whether additional custom formats changed.
		/// </summary>
		bool AdditionalCustomFormatsChanged { get; set; }

        /// <summary>
        /// Gets a value indicating whether this instance is valid.
        /// </summary>
        bool IsValid { get; set; }

        /// <summary>
        /// Gets the invalid reason.
        /// </summary>
        string InvalidReason { get; set; }
    }
}
