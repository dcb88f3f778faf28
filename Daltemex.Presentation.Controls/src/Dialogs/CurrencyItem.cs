/*
 * Holds two small view models for a data format dialog. CurrencyItemModel builds a display label
 * from its Locale. Assigning Locale recomputes DisplayValue and raises PropertyChanged only when
 * the label differs, ignoring case. Region and IsUsingIsoCurrencySymbol are stored values that
 * raise no notification. DateTimeFormatItem builds, for a culture or locale name, a list of
 * distinct standard date/time format strings, each paired with a fixed sample date rendered in
 * that format as a preview.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Daltemex.Presentation;
using Daltemex.Presentation.Data;
using System.ComponentModel;

namespace Daltemex.Presentation.Controls.Dialogs
{
    public class CurrencyItemModel : INotifyPropertyChanged
    {
        #region Private Vars

        private CultureInfo _Locale;
        private string _DisplayValue;
        private RegionInfo _Region;
        private bool _IsUsingISOCurrencySymbol;


        #endregion Private Vars

        #region propeties

        /// <summary>
        /// Gets/Sets the Culture
        /// </summary>
        public CultureInfo Locale
        {
            get { return this._Locale; }
            set
            {
                this._Locale = value;
                // The label is rebuilt on every assignment. Assigning null leaves DisplayValue as
                // it was rather than clearing it.
                this.OnLocaleUpdate();
            }
        }

        /// <summary>
        /// Gets the value to display
        /// </summary>
        public string DisplayValue
        {
            get { return this._DisplayValue; }

            private set
            {

                // The comparison ignores case, so a new label that differs only in letter case is
                // neither stored nor announced.
                if (string.Compare(value, this._DisplayValue, StringComparison.OrdinalIgnoreCase) != 0)
                {
                    this._DisplayValue = value;
                    this.OnPropertyChanged("DisplayValue");
                }
            }
        }

        /// <summary>
        /// Gets/Sets the associated Region
        /// </summary>
        public RegionInfo Region
        {
            get { return this._Region; }
            set
            {
                // No PropertyChanged is raised, so bound views won't see later changes to this
                // value.
                this._Region = value;
            }
        }

        /// <summary>
        /// Gets/Sets the use of the Iso currency symbol
        /// </summary>
        public bool IsUsingIsoCurrencySymbol
        {
            get { return this._IsUsingISOCurrencySymbol; }
            set
            {
                // Like Region, this raises no notification.
                this._IsUsingISOCurrencySymbol = value;
            }
        }

        #endregion properties

        #region Internal Methods

        private void OnLocaleUpdate()
        {
            if (null != this.Locale && null != this.Locale.NumberFormat)
            {
                // A locale whose LCID equals 9 shows only its currency symbol; every other locale
                // also shows its display name.
                if (this.Locale.LCID == 9)
                {
                    this.DisplayValue = this.Locale.NumberFormat.CurrencySymbol;
                }
                else
                {
                    // For example, symbol "$" and display name "English (United States)" give "$
                    // English (United States)". The display name comes from the locale, while the
                    // format call uses the current UI culture.
                    this.DisplayValue = string.Format(CultureInfo.CurrentUICulture, "{0} {1}",
                        this.Locale.NumberFormat.CurrencySymbol, this._Locale.DisplayName);
                }

            }
        }

        #endregion Internal Methods

        #region INotifyPropertyChanged Members

        private void OnPropertyChanged(string propertyName)
        {
            // Copies the delegate to a local first, so an unsubscribe between the null check and
            // the call cannot leave a null to invoke.
            PropertyChangedEventHandler handler = this._PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        /// <summary>
        /// A private backing event with explicit add and remove accessors. Handlers are kept here
        /// and raised only through OnPropertyChanged.
        /// </summary>
        private event PropertyChangedEventHandler _PropertyChanged;
        public event PropertyChangedEventHandler PropertyChanged
        {
            add
            {
                this._PropertyChanged += value;
            }
            remove
            {
                this._PropertyChanged -= value;
            }
        }
        #endregion INotifyPropertyChanged Members
    }

    public class DateTimeFormatItem : System.ComponentModel.INotifyPropertyChanged
    {
        /// <summary>
        /// Every format is previewed against this one fixed date, so the names differ only by
        /// format. For example, "yyyy" yields "2001".
        /// </summary>
        private static System.DateTime _SampleDate = new System.DateTime(2001, 3, 14, 9, 30, 2);
        private string _FormatName;
        private string _FormatString;

        public string FormatName
        {
            get { return this._FormatName; }
            set { this._FormatName = value; }
        }

        public string FormatString
        {
            get { return this._FormatString; }
            set { this._FormatString = value; }
        }

        #region INotifyPropertyChanged Members

        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

        #endregion

        /// <summary>
        /// Gets the standard date/time formats for the named locale.
        /// </summary>
        /// <param name="localeName"></param>
        /// <returns></returns>
        public static IList<DateTimeFormatItem> GetAcceptedDateTimeFormats(string localeName)
        {
            // The name is resolved by FormatDescriptorModelBuilder, and the work is passed to the
            // CultureInfo overload, which handles a null result.
            System.Globalization.CultureInfo culture = FormatDescriptorModelBuilder.GetCultureInfo(localeName);
            return DateTimeFormatItem.GetAcceptedDateTimeFormats(culture);
        }

        /// <summary>
        /// Gets the standard date/time formats for the given culture.
        /// </summary>
        /// <param name="culture"></param>
        /// <returns></returns>
        public static IList<DateTimeFormatItem> GetAcceptedDateTimeFormats(System.Globalization.CultureInfo culture)
        {
            // An empty list is returned when the culture or its DateTimeFormat is null.
            List<DateTimeFormatItem> items = new List<DateTimeFormatItem>();
            IList<string> formatList = new List<string>();

            // get the standard formats
            if (culture != null && culture.DateTimeFormat != null)
            {
                formatList = Formatter.GetStandardDateTimeFormats(culture);

                // Distinct is case-sensitive, so formats such as "d" and "D" both stay.
                var distinctList = formatList.Distinct();

                // The list is sorted in descending order using the default string comparer.
                var scrubbedList = distinctList.OrderByDescending(s => s);

                foreach (string formatItem in scrubbedList)
                {
                    // FormatName is the sample date formatted with the given culture, so the same
                    // format string can read differently from one culture to another.
                    items.Add(new DateTimeFormatItem()
                    {
                        FormatString = formatItem,
                        FormatName = DateTimeFormatItem._SampleDate.ToString(formatItem, culture)
                    });
                }

            }

            return items;
        }


    }
}
