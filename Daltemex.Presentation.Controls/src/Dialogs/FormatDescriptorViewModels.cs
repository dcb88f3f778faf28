/*
 * Supplies the format dialog's page models for several kinds of format, all built on one generic
 * base that holds the descriptor being edited and a sample value. The base reformats the sample
 * through Formatter.TryFormat in three cases: the descriptor is replaced, one of its properties
 * changes, or the sample source changes. It publishes the result as SampleDisplayValue, or the
 * can't-be-converted message when formatting fails. Derived pages mostly just fix the descriptor
 * type; the general page also creates its descriptor up front and always reports General as its
 * kind.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Globalization;
using Daltemex.Presentation.Controls.Resources;
using Daltemex.Presentation.Data;

namespace Daltemex.Presentation.Controls.Dialogs
{
	/// <summary>
	/// The format dialog's page of one kind of format: the descriptor edited, a sample value shown as the descriptor
	/// formats it (or a can't-be-converted message), and the custom patterns the user added.
	/// </summary>
	public abstract class FormatDescriptorViewModel<TDescriptor> : IFormatDescriptorViewModel where TDescriptor : FormatDescriptor
	{
		/// <summary>
		/// Hooked while held: the Descriptor setter moves the PropertyChanged handler from the old
		/// descriptor to the new one, so edits made inside the descriptor reformat the sample.
		/// </summary>
		private TDescriptor _Descriptor;
		private string _SampleSourceValue;
		private string _SampleDisplayValue;
		private bool _IsValid = true;
		private string _InvalidReason;

		protected FormatDescriptorViewModel()
		{
			// Fetched once per page, at construction.
			CultureInfoList = FormatDescriptorModelBuilder.GetCultureList();
			AdditionalCustomFormats = new ObservableCollection<string>();
		}

		public event PropertyChangedEventHandler PropertyChanged;

		public IList<CultureInfo> CultureInfoList { get; private set; }

		public TDescriptor Descriptor
		{
			get { return _Descriptor; }
			set
			{
				// Setting the same instance again returns here, so the handler is never attached
				// twice (which would reformat twice per change).
				if (ReferenceEquals(_Descriptor, value))
					return;
				// Unhooking first stops a replaced descriptor from still driving this page's
				// sample.
				if (_Descriptor != null)
					_Descriptor.PropertyChanged -= OnDescriptorChanged;
				_Descriptor = value;
				if (_Descriptor != null)
					_Descriptor.PropertyChanged += OnDescriptorChanged;
				OnPropertyChanged("Descriptor");
				// Reformats the sample with the new descriptor; a null descriptor still runs this.
				EvaluateSample();
			}
		}

		public virtual DataFormatDescriptorKind DataFormatKind
		{
			// A page without a descriptor, as after Close, reports General.
			get { return _Descriptor == null ? DataFormatDescriptorKind.General : _Descriptor.Kind; }
		}

		public string SampleSourceValue
		{
			get { return _SampleSourceValue; }
			set
			{
				// Ordinal comparison: setting the same text again, or null over null, raises
				// nothing and skips the reformat.
				if (string.Equals(_SampleSourceValue, value, StringComparison.Ordinal))
					return;
				_SampleSourceValue = value;
				OnPropertyChanged("SampleSourceValue");
				EvaluateSample();
			}
		}

		public string SampleDisplayValue
		{
			get { return _SampleDisplayValue; }
			set
			{
				_SampleDisplayValue = value;
				OnPropertyChanged("SampleDisplayValue");
			}
		}

		public IList<string> AdditionalCustomFormats { get; private set; }

		public bool AdditionalCustomFormatsChanged { get; set; }

		public bool IsValid
		{
			get { return _IsValid; }
			set { _IsValid = value; OnPropertyChanged("IsValid"); }
		}

		public string InvalidReason
		{
			get { return _InvalidReason; }
			set { _InvalidReason = value; OnPropertyChanged("InvalidReason"); }
		}

		public virtual FormatDescriptor GetFormatDescriptor()
		{
			return _Descriptor;
		}

		/// <summary>
		/// Detaches the descriptor through its setter first, then clears both sample fields
		/// directly, so no notification is raised for them; AdditionalCustomFormats is left
		/// untouched.
		/// </summary>
		public void Close()
		{
			Descriptor = null;
			_SampleSourceValue = null;
			_SampleDisplayValue = null;
		}

		private void OnDescriptorChanged(object sender, PropertyChangedEventArgs e)
		{
			EvaluateSample();
		}

		private void EvaluateSample()
		{
			// With no sample the display value keeps whatever it last held.
			if (_SampleSourceValue == null)
				return;
			string formatted;
			// GetFormatDescriptor is virtual, so a derived page may format with a descriptor other
			// than Descriptor.
			SampleDisplayValue = Formatter.TryFormat(_SampleSourceValue, GetFormatDescriptor(), out formatted) ? formatted : DataFormat.SampleValueCantBeConverted;
		}

		protected void OnPropertyChanged(string name)
		{
			PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
		}
	}

	/// <summary>The general format: the value as it is (no descriptor is kept).</summary>
	public class GeneralFormatDescriptorViewModel : FormatDescriptorViewModel<GeneralFormatDescriptor>
	{
		public GeneralFormatDescriptorViewModel()
		{
			// Going through the setter hooks the new descriptor's changes from the start.
			Descriptor = new GeneralFormatDescriptor();
		}

		public override DataFormatDescriptorKind DataFormatKind
		{
			get { return DataFormatDescriptorKind.General; }
		}
	}

	public class NumericFormatDescriptorViewModel : FormatDescriptorViewModel<NumericFormatDescriptor>
	{
	}

	public class CurrencyFormatDescriptorViewModel : FormatDescriptorViewModel<CurrencyFormatDescriptor>
	{
	}

	public class PercentageFormatDescriptorViewModel : FormatDescriptorViewModel<PercentageFormatDescriptor>
	{
	}

	public class DateTimeFormatDescriptorViewModel : FormatDescriptorViewModel<DateTimeFormatDescriptor>
	{
	}
}
