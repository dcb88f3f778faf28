using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using Daltemex.Presentation.Data;

namespace Daltemex.Presentation.Controls.Dialogs
{
	/// <summary>
	/// The data format dialog: the kinds of format offered, the page of the chosen kind (a format descriptor's view
	/// model, for a sample value), and the custom formats the user added per kind, kept across the dialogs of a designer.
	/// </summary>
	public sealed class DataFormatViewModel : INotifyPropertyChanged
	{
		readonly Dictionary<DataFormatDescriptorKind, IList<string>> _CustomFormats;
		IFormatDescriptorViewModel _CurrentFormatDescriptorModel;
		string _SampleSourceValue;

		public DataFormatViewModel(Dictionary<DataFormatDescriptorKind, IList<string>> customFormats)
		{
			_CustomFormats = customFormats ?? new Dictionary<DataFormatDescriptorKind, IList<string>>();
			Kinds = new[]
			{
				DataFormatDescriptorKind.General, DataFormatDescriptorKind.Numeric, DataFormatDescriptorKind.Currency,
				DataFormatDescriptorKind.Percentage, DataFormatDescriptorKind.Scientific, DataFormatDescriptorKind.DateTime,
				DataFormatDescriptorKind.CustomDateTime, DataFormatDescriptorKind.CustomNumeric, DataFormatDescriptorKind.Text
			};
		}

		public event PropertyChangedEventHandler PropertyChanged;

		/// <summary>The kinds of format the dialog offers.</summary>
		public IList<DataFormatDescriptorKind> Kinds { get; private set; }

		public string DefaultSourceLocaleName { get; set; }

		public string DefaultDisplayLocaleName { get; set; }

		public Window View { get; set; }

		/// <summary>The value the pages show formatted.</summary>
		public string SampleSourceValue
		{
			get { return _SampleSourceValue; }
			set
			{
				_SampleSourceValue = value;
				if (_CurrentFormatDescriptorModel != null)
					_CurrentFormatDescriptorModel.SampleSourceValue = value;
				OnPropertyChanged("SampleSourceValue");
			}
		}

		/// <summary>The format being edited: its page becomes the current one.</summary>
		public FormatDescriptor ExistingFormatDescriptor
		{
			get { return _CurrentFormatDescriptorModel == null ? null : _CurrentFormatDescriptorModel.GetFormatDescriptor(); }
			set
			{
				if (value == null)
					SelectedKind = DataFormatDescriptorKind.General;
				else
					SetCurrent(FormatDescriptorModelBuilder.CreateFormatDescriptorModel(value, CustomFormats(value.Kind)));
			}
		}

		/// <summary>The kind of the current page; choosing another opens that kind's page with its defaults.</summary>
		public DataFormatDescriptorKind SelectedKind
		{
			get { return _CurrentFormatDescriptorModel == null ? DataFormatDescriptorKind.General : _CurrentFormatDescriptorModel.DataFormatKind; }
			set
			{
				if (_CurrentFormatDescriptorModel != null && _CurrentFormatDescriptorModel.DataFormatKind == value)
					return;
				SetCurrent(FormatDescriptorModelBuilder.CreateDefaultDescriptorModel(value, DefaultSourceLocaleName, DefaultDisplayLocaleName, CustomFormats(value)));
			}
		}

		public IFormatDescriptorViewModel CurrentFormatDescriptorModel
		{
			get { return _CurrentFormatDescriptorModel; }
		}

		/// <summary>Ends the dialog: the custom formats the current page added are kept for the next one.</summary>
		public void Close()
		{
			var current = _CurrentFormatDescriptorModel;
			if (current == null)
				return;
			if (current.AdditionalCustomFormatsChanged)
			{
				var kept = CustomFormats(current.DataFormatKind);
				foreach (var format in current.AdditionalCustomFormats.Where(f => !kept.Contains(f)))
					kept.Add(format);
			}
			current.Close();
		}

		IList<string> CustomFormats(DataFormatDescriptorKind kind)
		{
			IList<string> formats;
			if (!_CustomFormats.TryGetValue(kind, out formats))
				_CustomFormats[kind] = formats = new List<string>();
			return formats;
		}

		void SetCurrent(IFormatDescriptorViewModel model)
		{
			_CurrentFormatDescriptorModel = model;
			if (model != null)
				model.SampleSourceValue = _SampleSourceValue;
			OnPropertyChanged("CurrentFormatDescriptorModel");
			OnPropertyChanged("SelectedKind");
		}

		void OnPropertyChanged(string name)
		{
			var handler = PropertyChanged;
			if (handler != null)
				handler(this, new PropertyChangedEventArgs(name));
		}
	}
}
