/*
 * Converts data references and media selectors to editable text and back for designer property
 * editors. MediaSelectorStringConverter hands both directions to an inner
 * DataReferenceStringConverter and shares its DataProvider, which, when set, resolves each parsed
 * reference.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using Daltemex.Presentation.Data;

namespace Daltemex.Presentation.Controls
{
	/// <summary>
	/// The text of a data reference in the designers' property editors ("source|path") and back, the reference bound to
	/// the designer's data sources (DataProvider).
	/// </summary>
	public sealed class DataReferenceStringConverter : IValueConverter
	{
		readonly ValueReferenceConverter _Converter = new ValueReferenceConverter();

		public IDataSourceProvider DataProvider { get; set; }

		public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
		{
			var reference = value as IDataReference;
			if (reference == null)
				return string.Empty;
			var valueReference = reference as ValueReference;
			// Only a ValueReference goes through ValueReferenceConverter's text; any other
			// reference shows just its pointer's FullPath, or empty text when it has no pointer.
			return valueReference != null ? _Converter.ConvertToInvariantString(valueReference) : PathOf(reference.Pointer);
		}

		public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
		{
			var text = value as string;
			if (string.IsNullOrWhiteSpace(text))
				return null;
			var reference = _Converter.ConvertFromInvariantString(text) as IDataReference;
			// Null or blank text, or a parse result that is not an IDataReference, yields null;
			// without a DataProvider the parsed reference is returned unresolved.
			return reference == null || DataProvider == null ? reference : DataProvider.ResolveReference(reference);
		}

		static string PathOf(Daltemex.Data.IDataPointer pointer)
		{
			return pointer == null ? string.Empty : pointer.FullPath;
		}
	}

	/// <summary>The text of a media selector's reference and back (a text becomes a selector of one file).</summary>
	public sealed class MediaSelectorStringConverter : IValueConverter
	{
		readonly DataReferenceStringConverter _References = new DataReferenceStringConverter();

		public IDataSourceProvider DataProvider
		{
			get { return _References.DataProvider; }
			set { _References.DataProvider = value; }
		}

		public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
		{
			var selector = value as IMediaSelector;
			return selector == null ? string.Empty : _References.Convert(selector.DataReference, targetType, parameter, culture);
		}

		public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
		{
			var reference = _References.ConvertBack(value, targetType, parameter, culture) as IDataReference;
			// Blank text therefore gives null rather than an empty selector, and any other
			// reference is wrapped in a StaticMediaSelector.
			return reference == null ? null : new StaticMediaSelector(reference);
		}
	}
}
