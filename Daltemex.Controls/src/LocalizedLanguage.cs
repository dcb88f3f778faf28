/*
 * Tracks the UI languages on offer and applies the chosen one through CultureManager.
 * InitializeLanguages fills the culture list once, with en-US followed by each subfolder name
 * under a Languages folder. AvailableCultureNames puts a "System" entry ahead of that list, which
 * is why GetLanguageIndex adds one. SetupLanguage switches the UI culture, where "System" means
 * the culture captured when the class was first touched.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Threading;
using Infralution.Localization.Wpf;
using Daltemex.Controls.Properties;

namespace Daltemex.Controls
{
    public static class LocalizedLanguage
    {
        #region Members

        private static readonly List<CultureInfo> _Cultures = new List<CultureInfo>();
        /// <summary>
        /// Captured once at type initialization from the thread that first touches this class;
        /// later changes to that thread's culture do not affect "System".
        /// </summary>
        private static readonly CultureInfo _SystemCulture = Thread.CurrentThread.CurrentCulture;
        private static string _LanguageDescription = "System";

        #endregion

        #region Properties

        public static List<CultureInfo> AvailableCultures
        {
            get { return _Cultures; }
        }

        public static List<string> AvailableCultureNames
        {
            get
            {
                // Resources.System comes first, so index 0 is the system choice and culture i of
                // _Cultures sits at index i+1.
                var cultureNames = new List<string> { Resources.System };
                foreach (var culture in _Cultures)
                {
                    cultureNames.Add(culture.DisplayName);
                }
                return cultureNames;
            }
        }

        public static CultureInfo CurrentUICulture
        {
            get { return CultureManager.UICulture; }
        }

        public static string CurrentCultureString
        {
            get { return _LanguageDescription; }
        }

        #endregion

        #region Methods

        public static void InitializeLanguages(string path)
        {
            // Runs only while the list is empty, so later calls with another path change nothing.
            if (_Cultures.Count <= 0)
            {
                _Cultures.Add(CultureInfo.GetCultureInfo("en-US"));

                var languagePath = string.Format(@"{0}\Languages", path);
                if (Directory.Exists(languagePath))
                {
                    var languages = Directory.GetDirectories(languagePath);
                    foreach (var language in languages)
                    {
                        try
                        {
                            // The folder name after the last separator is the culture name, so
                            // Languages\de-DE gives "de-DE"; names that are not cultures throw and
                            // are skipped.
                            var languageName = language.Substring(language.LastIndexOf(Path.DirectorySeparatorChar) + 1);
                            var culture = CultureInfo.GetCultureInfo(languageName);
                            _Cultures.Add(culture);
                        }
                        catch (Exception)
                        {
                            // NOTE:  We are going to eat all errors/exceptions
                        }
                    }
                }
            }
        }

        public static void SetupLanguage(string language)
        {
            CultureInfo culture = null;

            string cultureName = null;

            // Any other name is tried as a culture with user overrides; an invalid name throws
            // ArgumentException and falls back to the system culture, recorded as "System".
            if (language != "System")
            {
                // Load saved language if possible
                try
                {
                    culture = new CultureInfo(language, true);
                    cultureName = culture.Name;
                }
                catch (ArgumentException)
                {
                    // NOTE:  Eat the exception, culture will fallback to System
                }
            }

            if (culture == null)
            {
                // If not found just use the System language
                culture = _SystemCulture;
                cultureName = "System";
            }

            // UICulture is assigned only when the name differs, so an unchanged language is not
            // set again.
            if (CultureManager.UICulture.Name != culture.Name)
            {
                CultureManager.UICulture = culture;
            }

            _LanguageDescription = cultureName;
        }

        public static int GetLanguageIndex(string cultureName)
        {
            var index = 0;
            foreach (var culture in _Cultures)
            {
                if (culture.Name.Equals(cultureName))
                {
                    // Returns the one-based position that matches AvailableCultureNames; 0 means
                    // not found, which is also the "System" slot. en-US, added first, gives 1.
                    return index + 1;
                }

                index++;
            }

            return 0;
        }
        #endregion
    }
}
