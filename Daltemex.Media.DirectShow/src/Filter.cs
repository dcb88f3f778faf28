using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Runtime.InteropServices.ComTypes;
using Microsoft.Win32;
using Daltemex.Media.DirectShow.Internal;
using System.Linq;
using FilterList = System.Collections.Generic.List<Daltemex.Media.DirectShow.Filter>;

namespace Daltemex.Media.DirectShow
{
    /// <summary>
    /// Represents a DirectShow Filter.
    /// </summary>
    public class Filter : IDisposable
    {
        /// <summary>
        /// This delegate is used as predicate in the EnumMatchingFilters function to return matching updated filters.
        /// </summary>
        /// <returns>An array of the Filters resulting from the query.</returns>
        internal delegate Filter[] EnumMatchingFiltersDelegate();

        #region Member Variables

        private IBaseFilter _BaseFilter;

        private PinCollection _OutputPins;

        private PinCollection _InputPins;

        private EnumMatchingFiltersDelegate _FilterMatchPredicate;

        private string _Name;

        #endregion Member Variables

        #region Properties & Events

        /// <summary>
        /// This is null once Dispose has released the COM filter. RefreshInternalBaseFilter may
        /// replace it with another instance.
        /// </summary>
        internal IBaseFilter InternalFilter
        {
            get
            {
                return _BaseFilter;
            }
        }

        /// <summary>
        /// Returns the output pins for this filter.
        /// </summary>
        public PinCollection OutputPins
        {
            get
            {
                return _OutputPins;
            }
        }

        /// <summary>
        /// Returns the input pins for this filter.
        /// </summary>
        public PinCollection InputPins
        {
            get
            {
                return _InputPins;
            }
        }

        /// <summary>
        /// Gets the name of the filter
        /// </summary>
        public string Name
        {
            get
            {
                return _Name;
            }
        }

        #endregion Properties & Events

        #region Constructors

        /// <summary>
        /// This constructor allows the base to be CreateInstanced and it does not need a Guid, mainly used to access the exposed pins because
        /// IEnumPins infers that the object has allready been CreateInstanced and that the one you want is back one.
        /// </summary>
        /// <param name="filter">The IBaseFilter that this object represents.</param>
        /// <param name="name">The name of the filter.</param>
        internal Filter(IBaseFilter filter, string name)
        {
            Initialize(filter, name);
        }

        /// <summary>
        /// The predicate is kept so that RefreshInternalBaseFilter can repeat the query that found
        /// this filter.
        /// </summary>
        internal Filter(IBaseFilter filter, string name, EnumMatchingFiltersDelegate filterMatchPredicate)
        {
            Initialize(filter, name, filterMatchPredicate);
        }

        /// <summary>
        /// Parameterless constructor, only to be used internally.
        /// </summary>
        internal Filter()
        {
        }

        #endregion Constructors

        /// <summary>
        /// This function creates a new instance of the Filter based on its internal buffer.
        /// This function should only be called internally
        /// </summary>
        /// <param name="filter">The IBaseFilter that this object represents.</param>
        /// <param name="name">The name of the filter.</param>
        internal void Initialize(IBaseFilter filter, string name)
        {
            // A filter set up through this overload keeps no predicate, so
            // RefreshInternalBaseFilter leaves it unchanged.
            Initialize(filter, name, null);
        }

        /// <summary>
        /// This function creates a new instance of the Filter based on its internal buffer.
        /// This function should only be called internally
        /// </summary>
        /// <param name="filter">The IBaseFilter that this object represents.</param>
        /// <param name="name">The name of the filter.</param>
        /// <param name="filterMatchPredicate">The query predicate used to search for this filter, used again on refreshes.</param>
        internal void Initialize(IBaseFilter filter, string name, EnumMatchingFiltersDelegate filterMatchPredicate)
        {
            // The pin collections are replaced by new empty ones before enumerating. A filter
            // whose pin enumeration fails ends up with no pins rather than null collections.
            _Name = name;
            _BaseFilter = filter;
            _FilterMatchPredicate = filterMatchPredicate;
            _OutputPins = new PinCollection();
            _InputPins = new PinCollection();
            IEnumPins enumPins = null;
            try
            {
                // EnumPins and Next are checked against 0 (S_OK). Next returns S_FALSE once fewer
                // pins than requested remain, which ends the loop. Pins are fetched one at a time
                // into a single-slot array.
                if (filter.EnumPins(out enumPins) == 0)
                {
                    IPin[] pins = new IPin[1];
                    int fetched;
                    while (enumPins.Next(1, pins, out fetched) == 0)
                    {
                        // Each Pin is filed by its direction. Anything not Input goes to the
                        // output collection.
                        Pin newPin = new Pin(this, pins[0]);
                        if (newPin.Direction == PinDirection.Input)
                            _InputPins.Add(newPin);
                        else
                            _OutputPins.Add(newPin);
                    }
                }
            }
            finally
            {
                // The enumerator is released even when creating a Pin throws. Pins already added
                // stay in the collections.
                if (enumPins != null)
                {
                    Marshal.ReleaseComObject(enumPins);
                }
            }

        }

        /// <summary>
        /// This function creates an instance of a Filter COM type based on the input Guid value. 
        /// You can pass any Guid value that implements the IBaseFilter interface.
        /// </summary>
        /// <param name="classID">The Guid to be instantiated, it must implement IBaseFilter.</param>
        /// <returns>A filter instance based on the type parameter.</returns>
        public static Filter CreateFilter(Guid classID)
        {
            Type type = Type.GetTypeFromCLSID(classID);

            // A COM class that does not expose IBaseFilter is rejected with ArgumentException. The
            // filter name passed on is the runtime type's Name.
            if (!(Activator.CreateInstance(type) is IBaseFilter baseFilter))
            {
                throw new ArgumentException("classID does not implement IBaseFilter");
            }

            return GetNewFilterFromType(baseFilter, type.Name);
        }

        #region Static

        /// <summary>
        /// Determines if two filters are equal by name.
        /// </summary>
        /// <param name="filter1"></param>
        /// <param name="filter2"></param>
        /// <returns></returns>
        internal static bool Equals(IBaseFilter filter1, IBaseFilter filter2)
        {
            // Two nulls are equal; a null and a non-null filter never are.
            if (filter1 == null)
            {
                return filter2 == null;
            }
            else if (filter2 != null)
            {
                FilterInfo filter1Info = new FilterInfo();
                FilterInfo filter2Info = new FilterInfo();
                try
                {
                    filter1.QueryFilterInfo(out filter1Info);
                    filter2.QueryFilterInfo(out filter2Info);

                    // Filters are equal when their names match exactly, case-sensitively. Two
                    // distinct filters with the same name therefore compare equal.
                    return (filter1Info.achName == filter2Info.achName);
                }
                finally
                {
                    // QueryFilterInfo adds a reference to pGraph when the filter belongs to a
                    // graph, so it is released here. pGraph is null for a filter outside any
                    // graph, and stays null if a query throws.
                    if (filter1Info.pGraph != null)
                    {
                        Marshal.ReleaseComObject(filter1Info.pGraph);
                    }
                    if (filter2Info.pGraph != null)
                    {
                        Marshal.ReleaseComObject(filter2Info.pGraph);
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Subkeys are opened lazily as the sequence is walked. Each returned key belongs to the
        /// caller to dispose. OpenSubKey yields null for a subkey removed in the meantime.
        /// </summary>
        private static IEnumerable<RegistryKey> EnumKeys(RegistryKey key)
        {
            foreach (var subKeyName in key.GetSubKeyNames())
            {
                yield return key.OpenSubKey(subKeyName);
            }
        }

        /// <summary>
        /// Each item is yielded the first time it is seen, keeping the original order and using
        /// default equality. List.Contains makes this quadratic in the number of distinct items.
        /// </summary>
        private static IEnumerable<T> Distinct<T>(IEnumerable<T> original)
        {
            var list = new List<T>();

            using (var enumerator = original.GetEnumerator())
            {
                while (enumerator.MoveNext())
                {
                    T cur = enumerator.Current;
                    if (!list.Contains(cur))
                    {
                        yield return cur;
                        list.Add(cur);
                    }
                }
            }
        }

        /// <summary>
        /// This function returns an array of Strings representing the name of the filters enumerated for a given Directshow Category.
        /// </summary>
        /// <param name="category">The Directshow category to search for.</param>
        /// <returns>An array of all the Filter names in the given category.</returns>
        public static string[] FindFilterNames(FilterCategory category)
        {
            // ActiveMovieCategories enumerates the filter categories themselves rather than
            // filters. FindFilter(string, string) is the path that walks it.
            if (category == FilterCategory.ActiveMovieCategories)
            {
                throw new ArgumentException("category this category does not resolve to a list of filters.");
            }
            List<String> names = new List<String>();
            ICreateDevEnum devEnum = null;
            IEnumMoniker enumMoniker = null;
            try
            {
                devEnum = (ICreateDevEnum)new CreateDevEnum();
                // CreateClassEnumerator returns S_FALSE and a null enumerator when the category is
                // empty or unknown. Any non-zero result therefore ends here, before enumMoniker is
                // used.
                int hr = devEnum.CreateClassEnumerator(category, out enumMoniker, CDef.None);
                if (hr != 0)
                {
                    return new string[] { };
                }

                IMoniker[] moniker = new IMoniker[1];
                while (enumMoniker.Next(1, moniker, IntPtr.Zero) == 0)
                {
                    IMoniker mon = null;
                    IPropertyBag bag = null;
                    try
                    {
                        // A failure on one moniker is swallowed by the catch below, so that device
                        // is left out and listing continues. A FriendlyName that is not a string
                        // is added as null.
                        mon = moniker[0];

                        //Get the FRIENDLY NAME
                        object bagObj = null;
                        Guid bagId = typeof(IPropertyBag).GUID;
                        mon.BindToStorage(null, null, ref bagId, out bagObj);
                        bag = (IPropertyBag)bagObj;

                        object val = "";
                        bag.Read("FriendlyName", out val, null);

                        names.Add(val as String);
                    }
                    catch { /* Never mind */}
                    finally
                    {
                        if (bag != null)
                        {
                            Marshal.ReleaseComObject(bag);
                        }
                        if (mon != null)
                        {
                            Marshal.ReleaseComObject(mon);
                        }
                    }
                }
            }
            finally
            {
                if (devEnum != null)
                {
                    Marshal.ReleaseComObject(devEnum);
                }
                if (enumMoniker != null)
                {
                    Marshal.ReleaseComObject(enumMoniker);
                }
            }
            // Names are returned in enumeration order and may repeat when several devices share a
            // friendly name.
            return names.ToArray();
        }

        /// <summary>
        /// This function finds a filter by name within all Categories that do not resolve to Lists of filters.
        /// </summary>
        /// <param name="categoryName">The category name.</param>
        /// <param name="filterName">The Filter name.</param>
        /// <returns>null if no filter found, whichever filter is matched first.</returns>
        public static Filter FindFilter(string categoryName, string filterName)
        {
            ICreateDevEnum devEnum = null;
            IEnumMoniker enumMoniker = null;
            try
            {
                devEnum = (ICreateDevEnum)new CreateDevEnum();
                // Same rule as in FindFilterNames: a non-zero result means no enumerator, so the
                // search gives null.
                int hr = devEnum.CreateClassEnumerator(FilterCategory.ActiveMovieCategories, out enumMoniker, CDef.None);
                if (hr != 0)
                {
                    return null;
                }

                IMoniker[] moniker = new IMoniker[1];
                while (enumMoniker.Next(1, moniker, IntPtr.Zero) == 0)
                {
                    IMoniker mon = null;
                    IPropertyBag bag = null;
                    try
                    {
                        mon = moniker[0];

                        //Get the FRIENDLY NAME
                        object bagObj = null;
                        Guid bagId = typeof(IPropertyBag).GUID;
                        mon.BindToStorage(null, null, ref bagId, out bagObj);
                        bag = (IPropertyBag)bagObj;

                        object val = "";
                        bag.Read("FriendlyName", out val, null);

                        if (String.Compare(categoryName, val as String, true) == 0)
                        {
                            //We found our moniker, we need the guid of the filter category in order to delegate the query to the function that handles it.
                            //You see, the FilterCategory embeds each category objects Guid.
                            string id;
                            mon.GetDisplayName(null, null, out id);
                            // The category GUID is the text after the last backslash of the
                            // display name. For a display name ending in "\{...}", that
                            // brace-wrapped tail is parsed. A tail that is not a GUID makes the
                            // Guid constructor throw FormatException, which the catch below
                            // swallows, and the loop moves on.
                            Guid clsCat = new Guid(id.Substring(id.LastIndexOf("\\") + 1));
                            // The first category whose friendly name matches decides the result.
                            // If no filter in it matches, null is returned without trying later
                            // categories. An exception from the nested search is swallowed by the
                            // catch below and the loop carries on. The finally still releases this
                            // moniker and bag before the result is returned.
                            return FindFilter((FilterCategory)clsCat, filterName);
                        }
                    }
                    catch { /* Never mind */}
                    finally
                    {
                        if (bag != null)
                        {
                            Marshal.ReleaseComObject(bag);
                        }
                        if (mon != null)
                        {
                            Marshal.ReleaseComObject(mon);
                        }
                    }
                }
            }
            finally
            {
                if (devEnum != null)
                {
                    Marshal.ReleaseComObject(devEnum);
                }
                if (enumMoniker != null)
                {
                    Marshal.ReleaseComObject(enumMoniker);
                }
            }
            return null;
        }

        /// <summary>
        /// This function finds a filter by name within the DirectShow filter categories.
        /// </summary>
        /// <param name="category">The Directshow Category.</param>
        /// <param name="name">The name of the filter to look for.</param>
        /// <returns>null if no filter found, whichever filter is matched first.</returns>
        public static Filter FindFilter(FilterCategory category, string name)
        {
            if (category == FilterCategory.ActiveMovieCategories)
            {
                throw new ArgumentException("category this category does not resolve to a list of filters.");
            }
            ICreateDevEnum devEnum = null;
            IEnumMoniker enumMoniker = null;
            try
            {
                devEnum = (ICreateDevEnum)new CreateDevEnum();
                // A non-zero result leaves enumMoniker null, so nothing can be found.
                int hr = devEnum.CreateClassEnumerator(category, out enumMoniker, CDef.None);
                if (hr != 0)
                {
                    return null;
                }

                IMoniker[] moniker = new IMoniker[1];
                while (enumMoniker.Next(1, moniker, IntPtr.Zero) == 0)
                {
                    IMoniker mon = null;
                    IPropertyBag bag = null;
                    try
                    {
                        mon = moniker[0];

                        //Get the FRIENDLY NAME
                        object bagObj = null;
                        Guid bagId = typeof(IPropertyBag).GUID;
                        mon.BindToStorage(null, null, ref bagId, out bagObj);
                        bag = (IPropertyBag)bagObj;

                        object val = "";
                        bag.Read("FriendlyName", out val, null);

                        // Names compare case-insensitively, and the first match in enumeration
                        // order wins.
                        if (String.Compare(name, val as String, true) == 0)
                        {
                            //We finaly found our filter, CreateInstance it and pass it in for creation.
                            object filterObj = null;
                            Guid filterId = typeof(IBaseFilter).GUID;
                            // If binding fails, the catch below swallows it and the search
                            // continues with later monikers, which may carry the same name. The
                            // bound filter is its own reference, so releasing mon in the finally
                            // leaves the returned Filter usable.
                            mon.BindToObject(null, null, ref filterId, out filterObj);

                            return GetNewFilterFromType((IBaseFilter)filterObj, val as string);
                        }
                    }
                    catch { /* Never mind */}
                    finally
                    {
                        if (bag != null)
                        {
                            Marshal.ReleaseComObject(bag);
                        }
                        if (mon != null)
                        {
                            Marshal.ReleaseComObject(mon);
                        }
                    }
                }
            }
            finally
            {
                if (devEnum != null)
                {
                    Marshal.ReleaseComObject(devEnum);
                }
                if (enumMoniker != null)
                {
                    Marshal.ReleaseComObject(enumMoniker);
                }
            }
            return null;
        }

        /// <summary>
        /// Enumerates all the filters in a given category as Filter objects.
        /// </summary>
        /// <param name="category">The category to search for.</param>
        /// <returns>The matching Filter array of avaliable filters.</returns>
        public static Filter[] FindFilters(FilterCategory category)
        {
            if (category == FilterCategory.ActiveMovieCategories)
            {
                throw new ArgumentException("category this category does not resolve to a list of filters.");
            }
            FilterList filters = new FilterList();
            ICreateDevEnum devEnum = null;
            IEnumMoniker enumMoniker = null;
            try
            {
                devEnum = (ICreateDevEnum)new CreateDevEnum();
                int hr = devEnum.CreateClassEnumerator(category, out enumMoniker, CDef.None);
                if (hr != 0)
                {
                    return new Filter[] { };
                }

                IMoniker[] moniker = new IMoniker[1];
                while (enumMoniker.Next(1, moniker, IntPtr.Zero) == 0)
                {
                    IMoniker mon = null;
                    IPropertyBag bag = null;
                    try
                    {
                        mon = moniker[0];

                        //Get the FRIENDLY NAME
                        object bagObj = null;
                        Guid bagId = typeof(IPropertyBag).GUID;
                        mon.BindToStorage(null, null, ref bagId, out bagObj);
                        bag = (IPropertyBag)bagObj;

                        object val = "";
                        bag.Read("FriendlyName", out val, null);

                        object filterObj = null;
                        Guid filterId = typeof(IBaseFilter).GUID;
                        mon.BindToObject(null, null, ref filterId, out filterObj);

                        // A device whose binding fails is skipped. This array can then be shorter
                        // than what FindFilterNames gives for the same category. Order follows the
                        // enumerator.
                        filters.Add(GetNewFilterFromType((IBaseFilter)filterObj, val as String));

                    }
                    catch { /* Never mind */}
                    finally
                    {
                        if (bag != null)
                        {
                            Marshal.ReleaseComObject(bag);
                        }
                        if (mon != null)
                        {
                            Marshal.ReleaseComObject(mon);
                        }
                    }
                }
            }
            finally
            {
                if (devEnum != null)
                {
                    Marshal.ReleaseComObject(devEnum);
                }
                if (enumMoniker != null)
                {
                    Marshal.ReleaseComObject(enumMoniker);
                }
            }
            return filters.ToArray();
        }

        /// <summary>
        /// This function provides a means to enumerate Filters which match a number of criteria under DirectShow.
        /// 
        /// </summary>
        /// <param name="exactMatch">Tells us wheter we are looking for an exact match on the type as specified, 
        /// or one where we mahy get a weaker match back.
        /// e.g. finding an input which accepts any major type
        /// </param>
        /// <param name="inputNeeded">Tells us wheter the filter us expected to have at least 1 input.</param>
        /// <param name="inputTypes">The input type array, which is a list of :
        ///         // majorType
        ///         // subType
        ///         // Can have GUID.Empty for all types
        /// Generally INPUT TYPES ARE JUST GUID.EMPTY
        /// </param>
        /// <param name="render">Tells us wheter the filter is expected to have any output pins or not.</param>
        /// <param name="outputNeeded">Tells us wheter the filter is expected to have an output pin</param>
        /// <param name="outputTypes">The output type array, which is a list of :
        ///         // majorType
        ///         // subType
        ///         // Can have GUID.Empty for all types
        /// </param>
        /// <returns>The matching filter array, empty if none are matched</returns>
        public static Filter[] EnumMatchingFilters(bool exactMatch, bool inputNeeded, PinType[] inputTypes, bool render, bool outputNeeded, PinType[] outputTypes)
        {
            return EnumMatchingFilters(
                    exactMatch,
                    inputNeeded,
                    inputTypes,
                    null,
                    null,
                    render,
                    outputNeeded,
                    outputTypes,
                    null,
                    null
                );
        }

        /// <summary>
        /// This function provides a means to enumerate Filters which match a number of criteria under DirectShow.
        /// 
        /// </summary>
        /// <param name="exactMatch">Tells us wheter we are looking for an exact match on the type as specified, 
        /// or one where we mahy get a weaker match back.
        /// e.g. finding an input which accepts any major type
        /// </param>
        /// <param name="inputNeeded">Tells us wheter the filter us expected to have at least 1 input.</param>
        /// <param name="inputTypes">The input type array, which is a list of :
        ///         // majorType
        ///         // subType
        ///         // Can have GUID.Empty for all types
        /// Generally INPUT TYPES ARE JUST GUID.EMPTY
        /// </param>
        /// <param name="inputMedium">The input medium, can be null.</param>
        /// <param name="inputPinCategory">The input pin category, can be null.</param>
        /// <param name="render">Tells us wheter the filter is expected to have any output pins or not.</param>
        /// <param name="outputNeeded">Tells us wheter the filter is expected to have an output pin</param>
        /// <param name="outputTypes">The output type array, which is a list of :
        ///         // majorType
        ///         // subType
        ///         // Can have GUID.Empty for all types
        /// </param>
        /// <param name="outputMedium">The output medium, can be null.</param>
        /// <param name="outputPinCategory">The output pin category, can be null.</param>
        /// <returns>The matching filter array, empty if none are matched</returns>
        public static Filter[] EnumMatchingFilters(bool exactMatch, bool inputNeeded, PinType[] inputTypes, RegPinMedium inputMedium, PinCategory inputPinCategory, bool render, bool outputNeeded, PinType[] outputTypes, RegPinMedium outputMedium, PinCategory outputPinCategory)
        {

            EnumMatchingFiltersDelegate predicate = GetFilterMatchPredicate(exactMatch, inputNeeded, inputTypes, inputMedium, inputPinCategory, render, outputNeeded, outputTypes, outputMedium, outputPinCategory);
            var filters = new List<Filter>();

            IEnumMoniker enumMoniker = null;
            IFilterMapper2 mapper = null;

            try
            {
                mapper = (IFilterMapper2)new FilterMapper2();

                // Merit.Unlikely is the minimum merit asked for, so filters registered below it
                // are not returned. Type counts come from the array lengths, 0 when an array is
                // null.
                int hr = mapper.EnumMatchingFilters
                    (
                    out enumMoniker,
                    0,       // Reserved
                    exactMatch,
                    Merit.Unlikely,
                    inputNeeded,
                    inputTypes == null ? 0 : inputTypes.Length,
                    inputTypes,
                    inputMedium,
                    inputPinCategory,
                    render,
                    outputNeeded,
                    outputTypes == null ? 0 : outputTypes.Length,
                    outputTypes,
                    outputMedium,
                    outputPinCategory
                );

                // A non-zero result gives an empty array rather than null, and enumMoniker is not
                // touched.
                if (hr != 0)
                {
                    return new Filter[] { };
                }

                IMoniker[] moniker = new IMoniker[1];
                while (enumMoniker.Next(1, moniker, IntPtr.Zero) == 0)
                {
                    IMoniker mon = null;
                    IPropertyBag bag = null;
                    try
                    {
                        mon = moniker[0];

                        //Get the FRIENDLY NAME
                        object bagObj = null;
                        Guid bagId = typeof(IPropertyBag).GUID;
                        mon.BindToStorage(null, null, ref bagId, out bagObj);
                        bag = (IPropertyBag)bagObj;

                        object val = "";
                        bag.Read("FriendlyName", out val, null);

                        object filterObj = null;
                        Guid filterId = typeof(IBaseFilter).GUID;
                        mon.BindToObject(null, null, ref filterId, out filterObj);

                        // Each filter receives the predicate, so that a crossbar can repeat this
                        // query when it is refreshed.
                        filters.Add(GetNewFilterFromType((IBaseFilter)filterObj, val as string, predicate));

                    }
                    catch { /* Never mind */}
                    finally
                    {
                        if (bag != null)
                        {
                            Marshal.ReleaseComObject(bag);
                        }
                        if (mon != null)
                        {
                            Marshal.ReleaseComObject(mon);
                        }
                    }
                }
            }
            finally
            {
                if (mapper != null)
                {
                    Marshal.ReleaseComObject(mapper);
                }
                if (enumMoniker != null)
                {
                    Marshal.ReleaseComObject(enumMoniker);
                }
            }
            return filters.ToArray();
        }

        #endregion Static

        /// <summary>
        /// This has an effect only when a match predicate was stored. GetNewFilterFromType hands
        /// one only to CrossbarFilter, so for other filters it does nothing. Only the COM filter is
        /// swapped; the pin collections are not enumerated again.
        /// </summary>
        internal void RefreshInternalBaseFilter()
        {
            if (_FilterMatchPredicate != null)
            {
                Filter[] matches = _FilterMatchPredicate();
                // Single throws InvalidOperationException when the re-run query returns no filter
                // with this name, or more than one. Names are compared without regard to case.
                Filter newInstance = matches.Where(f => f.Name.Equals(_Name, StringComparison.InvariantCultureIgnoreCase)).Single();

                _BaseFilter = newInstance.InternalFilter;
                GC.SuppressFinalize(newInstance);
            }
        }

        private static EnumMatchingFiltersDelegate GetFilterMatchPredicate(bool exactMatch, bool inputNeeded, PinType[] inputTypes, RegPinMedium inputMedium, PinCategory inputPinCategory, bool render, bool outputNeeded, PinType[] outputTypes, RegPinMedium outputMedium, PinCategory outputPinCategory)
        {
            // The lambda captures the caller's arguments, including the type arrays by reference.
            // A later refresh repeats the same query and sees any changes made to those arrays
            // since.
            return () =>
            {
                return EnumMatchingFilters(exactMatch, inputNeeded, inputTypes,
                    inputMedium, inputPinCategory, render, outputNeeded, outputTypes,
                    outputMedium, outputPinCategory);
            };
        }

        internal static Filter GetNewFilterFromType(IBaseFilter baseFilter, string name)
        {
            return GetNewFilterFromType(baseFilter, name, null);
        }

        /// <summary>
        /// The wrapper is chosen by querying the COM object's interfaces. Crossbar is tested before
        /// tuner, so an object exposing both becomes a CrossbarFilter. Only CrossbarFilter keeps
        /// filterMatchPredicate; it is dropped for the others.
        /// </summary>
        internal static Filter GetNewFilterFromType(IBaseFilter baseFilter, string name, EnumMatchingFiltersDelegate filterMatchPredicate)
        {
            // This recognition is done in order to return proper Filter objects for the well know DiectShow types.
            if (baseFilter is IAMCrossbar)
            {
                return new CrossbarFilter(baseFilter, name, filterMatchPredicate);
            }
            else if (baseFilter is IAMTVTuner)
            {
                return new TVTunerFilter(baseFilter, name);
            }
            return new Filter(baseFilter, name);
        }

        #region IDisposable

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Pins are disposed only on the Dispose path, because a finalizer must not touch other
        /// managed objects that may already be finalized. The COM filter is released on both paths
        /// and set to null, so a second call does not release it again. _OutputPins and _InputPins
        /// are set only by Initialize, which must have run before Dispose(true).
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                foreach (Pin pin in _OutputPins)
                {
                    pin.Dispose();
                }
                foreach (Pin pin in _InputPins)
                {
                    pin.Dispose();
                }
            }
            if (_BaseFilter != null)
            {
                Marshal.ReleaseComObject(_BaseFilter);
                _BaseFilter = null;
            }
        }

        ~Filter()
        {
            Dispose(false);
        }

        #endregion IDisposable

        public override string ToString()
        {
            return "Filter: " + _Name;
        }
    }
}
