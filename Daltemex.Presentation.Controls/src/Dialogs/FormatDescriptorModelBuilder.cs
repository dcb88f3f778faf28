/*
 * Builds dialog view models for general, number, currency, percentage, scientific, date-time and
 * text formats, and supplies the culture and currency lists those dialogs choose from. A caller
 * either passes an existing FormatDescriptor, which is wrapped in the view model that matches its
 * Kind, or passes only a kind and locale names. In the second case a descriptor with default
 * settings is built first and then wrapped by the same switch. The culture list and the currency
 * list are built on first request and kept in static fields for every later call. Both paths
 * return one shared view model instance for the General kind.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Daltemex.Presentation.Data;

namespace Daltemex.Presentation.Controls.Dialogs
{
	public static class FormatDescriptorModelBuilder
	{
		/// <summary>
		/// Decimal places given to new currency, numeric, percentage and scientific descriptors.
		/// </summary>
		public const int DefaultNumberOfDecimalDigits = 2;

		/// <summary>
		/// Null until the first call to GetCultureList, which fills it.
		/// </summary>
		static List<CultureInfo> _CultureList = null;
		/// <summary>
		/// Filled by GetCurrencyList, then replaced by its sorted and filtered copy before being
		/// returned.
		/// </summary>
		static List<CurrencyItemModel> _CurencyItemModelList;

		/// <summary>
		/// One instance is handed out for every General request on both factory paths, so all
		/// callers share its state.
		/// </summary>
		static GeneralFormatDescriptorViewModel _GeneralFormatDescriptorModel = new GeneralFormatDescriptorViewModel(); 

		/// <summary>
		/// Scans every culture the runtime knows and returns the first whose Name matches ignoring
		/// case, or null when none does; the scan runs again on each call and is not cached.
		/// </summary>
		public static CultureInfo GetCultureInfo(string cultureName)
		{
			return CultureInfo.GetCultures(CultureTypes.AllCultures)
										.Where(c => string.Compare(c.Name, cultureName, StringComparison.OrdinalIgnoreCase) == 0)
										.FirstOrDefault();
		}

		/// <summary>
		/// Returns specific cultures only, with neutral cultures and the invariant culture removed,
		/// sorted by DisplayName; the list is built once and the same instance is returned
		/// afterward.
		/// </summary>
		public static IList<CultureInfo> GetCultureList()
		{
			if(_CultureList == null)
			{
				var cultureQuery = from c in CultureInfo.GetCultures(CultureTypes.AllCultures)
								   where !c.IsNeutralCulture && !c.Equals(CultureInfo.InvariantCulture)
								   orderby c.DisplayName
								   select c;

				_CultureList = cultureQuery.ToList();	
			}

			return _CultureList;
		}

		/// <summary>
		/// Pairs each specific culture with its RegionInfo so a currency picker can show region,
		/// language and symbol together; the result is cached after the first call.
		/// </summary>
		public static IList<CurrencyItemModel> GetCurrencyList()
		{
			if(_CurencyItemModelList != null)
				return _CurencyItemModelList;
			
			_CurencyItemModelList = new List<CurrencyItemModel>();  

			IList<CultureInfo> cultureList = GetCultureList(); 

			// enter a new-line for currency model that sets on InvariantCulture; new CultureInfo("en") in this case
			_CurencyItemModelList.Add(new CurrencyItemModel
				{ 
					Locale = new CultureInfo("en"),
					Region = null,
					IsUsingIsoCurrencySymbol = false
				});

			foreach(CultureInfo c in cultureList)
			{
				// RegionInfo cannot be constructed from a neutral culture name, so such cultures
				// are skipped here as well as in GetCultureList.
				if(!c.IsNeutralCulture && !c.Equals(CultureInfo.InvariantCulture))
				{
					var ri = new RegionInfo(c.Name);
					var cm = new CurrencyItemModel
						{ 
							Locale = c,
							Region = ri,
							IsUsingIsoCurrencySymbol = false
						};

					_CurencyItemModelList.Add(cm);
				}
			}

			// Keeps only entries with both Region and Locale set and sorts them by region name,
			// then parent language name, then currency symbol; for example, en-CA and fr-CA share
			// the region Canada and are ordered English before French.
			var query = from cm in _CurencyItemModelList where ((cm.Region != null) && (cm.Locale != null)) 
						orderby cm.Region.DisplayName, cm.Locale.Parent.DisplayName, cm.Region.CurrencySymbol 
						select cm;

			_CurencyItemModelList = query.ToList();

			return _CurencyItemModelList;
		}

		/// <summary>
		/// Builds a view model with default settings for the given kind; the default negative
		/// patterns come from displayLocaleName.
		/// </summary>
		public static IFormatDescriptorViewModel CreateDefaultDescriptorModel(DataFormatDescriptorKind kind, string sourceLocaleName, string displayLocaleName
																	, IList<string> additionalCustomFormats)
		{
			return CreateDefaultDescriptorModelInternal(kind, sourceLocaleName, displayLocaleName, additionalCustomFormats);
		}

		/// <summary>
		/// Wraps an existing descriptor, throwing ArgumentNullException when fd is null and
		/// otherwise dispatching on fd.Kind.
		/// </summary>
		public static IFormatDescriptorViewModel CreateFormatDescriptorModel(FormatDescriptor fd, IList<string> additionalCustomFormats)
		{
			if(fd == null)
				throw new ArgumentNullException("fd");

			return CreateDescriptorModelInternal(fd, additionalCustomFormats);
		}

		/// <summary>
		/// Picks the view model by fd.Kind; each as cast yields null when fd's runtime type does
		/// not match its Kind, leaving Descriptor null, and a Kind outside these cases returns
		/// null.
		/// </summary>
		static IFormatDescriptorViewModel CreateDescriptorModelInternal(FormatDescriptor fd, IList<string> additionalCustomFormats)
		{	
			IFormatDescriptorViewModel result = null;

			var fdDateTime = fd as DateTimeFormatDescriptor;
			var fdNumeric = fd as NumericFormatDescriptor;

			switch(fd.Kind)
			{
				case DataFormatDescriptorKind.Currency:
					result = new CurrencyFormatDescriptorViewModel()
						{
							Descriptor = fd as CurrencyFormatDescriptor
						};
					break;

				case DataFormatDescriptorKind.CustomDateTime:
					{
						var cal = new DateTimeFormatDescriptorViewModel();
						// Only the date-time and numeric view models receive the extra formats,
						// and they are copied in before Descriptor is assigned.
						EnsureAdditionalCustomFormats(cal.AdditionalCustomFormats, additionalCustomFormats);
						cal.Descriptor = fdDateTime;
						result = cal;
						break;
					}

				case DataFormatDescriptorKind.CustomNumeric:
					{
						var cnm = new NumericFormatDescriptorViewModel();
						EnsureAdditionalCustomFormats(cnm.AdditionalCustomFormats, additionalCustomFormats);
						cnm.Descriptor = fdNumeric;
						result = cnm;
						break;
					}

				case DataFormatDescriptorKind.DateTime:
					{
						var dtm = new DateTimeFormatDescriptorViewModel();
						EnsureAdditionalCustomFormats(dtm.AdditionalCustomFormats, additionalCustomFormats);
						dtm.Descriptor = fdDateTime;
						result = dtm;
						break;
					}

				case DataFormatDescriptorKind.General:
					// Ignores fd and returns the shared General instance.
					result = _GeneralFormatDescriptorModel;
					break;

				case DataFormatDescriptorKind.Numeric:
					{
						var nm = new NumericFormatDescriptorViewModel();
						EnsureAdditionalCustomFormats(nm.AdditionalCustomFormats, additionalCustomFormats);
						nm.Descriptor = fdNumeric;
						result = nm;
						break;
					}

				case DataFormatDescriptorKind.Percentage:
					result = new PercentageFormatDescriptorViewModel()
						{
							Descriptor = fd as PercentageFormatDescriptor
						};
					break;

				case DataFormatDescriptorKind.Scientific:
					result = new ScientificFormatDescriptorModel()
						{
							Descriptor = fd as ScientificFormatDescriptor
						};
					break;

				case DataFormatDescriptorKind.Text:
					result = new TextFormatDescriptorViewModel()
						{ Descriptor = fd as TextFormatDescriptor};
					break;
			}

			return result;
		}

		/// <summary>
		/// Builds a default descriptor for kind and passes it through
		/// CreateDescriptorModelInternal, so both public paths share one kind-to-view-model
		/// mapping.
		/// </summary>
		static IFormatDescriptorViewModel CreateDefaultDescriptorModelInternal(DataFormatDescriptorKind kind, string sourceLocaleName, string displayLocaleName
																		, IList<string> additionalCustomFormats)
		{	
			IFormatDescriptorViewModel result = null;

			// Looked up so the default negative patterns follow the display locale rather than the
			// source locale.
			var ci = GetCultureInfo(displayLocaleName);	
			
			// Falls back to pattern 1 for currency and number when the display locale is not
			// found; for example, a display culture whose CurrencyNegativePattern is 0 yields cpn
			// 0 instead.
			var cpn = 1;
			if(ci != null && ci.NumberFormat != null)
				cpn = ci.NumberFormat.CurrencyNegativePattern;

			var npn = 1;
			if(ci != null && ci.NumberFormat != null)
				npn = ci.NumberFormat.NumberNegativePattern;

			switch(kind)
			{
				case DataFormatDescriptorKind.Currency:
					var cfd = new CurrencyFormatDescriptor(){NumberOfDecimals = DefaultNumberOfDecimalDigits, NegativeCurrencyPattern = cpn,
						 SourceLocaleName = sourceLocaleName, DisplayLocaleName = displayLocaleName };
					result = CreateDescriptorModelInternal(cfd, additionalCustomFormats);
					break;

				case DataFormatDescriptorKind.CustomDateTime:
					// The custom kinds start from the descriptor types' own factory methods and
					// then receive the caller's locale names.
					var cdtfd = DateTimeFormatDescriptor.GetCustomDateTimeFormatDescriptor();
					cdtfd.SourceLocaleName = sourceLocaleName;
					cdtfd.DisplayLocaleName = displayLocaleName;
					
					result = CreateDescriptorModelInternal(cdtfd, additionalCustomFormats);
					break;

				case DataFormatDescriptorKind.CustomNumeric:
					var cnfd = NumericFormatDescriptor.GetCustomNumericFormatDescriptor();
					cnfd.SourceLocaleName = sourceLocaleName;
					cnfd.DisplayLocaleName = displayLocaleName;

					result = CreateDescriptorModelInternal(cnfd, additionalCustomFormats);
					break;

				case DataFormatDescriptorKind.DateTime:
					var dtfd = new DateTimeFormatDescriptor(){SourceLocaleName = sourceLocaleName, DisplayLocaleName = displayLocaleName};
					result = CreateDescriptorModelInternal(dtfd, additionalCustomFormats);
					break;

				case DataFormatDescriptorKind.General:
					result = _GeneralFormatDescriptorModel;
					break;

				case DataFormatDescriptorKind.Numeric:
					// Numeric defaults also turn on the thousands separator, which the other
					// number kinds do not set.
					var nfd = new NumericFormatDescriptor()
						{ NumberOfDecimals = DefaultNumberOfDecimalDigits, 
						  NumberNegativePattern = npn, 
						  UseThousandsSeparator = true,
						  SourceLocaleName = sourceLocaleName,
						  DisplayLocaleName = displayLocaleName
						};

					result = CreateDescriptorModelInternal(nfd, additionalCustomFormats);
					break;

				case DataFormatDescriptorKind.Percentage:
					var pfd = new PercentageFormatDescriptor(){NumberOfDecimals = DefaultNumberOfDecimalDigits, 
						SourceLocaleName = sourceLocaleName, DisplayLocaleName = displayLocaleName };
					result = CreateDescriptorModelInternal(pfd, additionalCustomFormats);
					break;

				case DataFormatDescriptorKind.Scientific:
					var sfd = new ScientificFormatDescriptor(){NumberOfDecimals = DefaultNumberOfDecimalDigits, 
						SourceLocaleName = sourceLocaleName, DisplayLocaleName = displayLocaleName };
					result = CreateDescriptorModelInternal(sfd, additionalCustomFormats);
					break;

				case DataFormatDescriptorKind.Text:
					var tfd = new TextFormatDescriptor(){SourceLocaleName = sourceLocaleName, DisplayLocaleName = displayLocaleName};
					result = CreateDescriptorModelInternal(tfd, additionalCustomFormats);
					break;
			}

			return result;
		}

		/// <summary>
		/// Appends every source entry to holder without clearing it or removing duplicates, and
		/// does nothing when either list is null.
		/// </summary>
		static void EnsureAdditionalCustomFormats(IList<string> holder, IList<string> source)
		{
			if(holder == null || source == null)
				return;

			foreach(var acf in source)
			{
				holder.Add(acf);
			}
		}
	}
}
