/*
 * Collects enums whose display text comes from the Resources string table through
 * LocalizedConverter, plus helpers that convert between those enums and their localized strings.
 * Each enum carries the TypeConverter attribute, so TypeDescriptor.GetConverter returns a
 * LocalizedConverter for it. The helpers fall back to a default when that conversion throws or
 * yields empty text. Translate looks up a raw key in the same table.
 */
using System;
using System.ComponentModel;
using Daltemex.Controls.Properties;
using Infralution.Localization.Wpf;

namespace Daltemex.Controls
{
    public static class Localized
    {
        [TypeConverter(typeof(LocalizedConverter))]
        public enum TrueFalseEnum
        {
            False,
            True
        }

       
        [TypeConverter(typeof(LocalizedConverter))]
        public enum YesNoEnum
        {
            No,
            Yes
        }

        [TypeConverter(typeof(LocalizedConverter))]
        public enum DaysEnum
        {
            Sunday,
            Monday,
            Tuesday,
            Wednesday,
            Thursday,
            Friday,
            Saturday,
            System
        }

        [TypeConverter(typeof(LocalizedConverter))]
        public enum EvaluateEnum
        {
            IsEqual,
            DoesNotEqual,
            IsGreaterThan,
            IsGreatThanOrEqual,
            IsLessThan,
            IsLessThanOrEqual,
            Contains,
            Is,
            IsNot,
            DoesNotContain,
            StartsWith,
            EndsWith,
            IsInRange,
            IsIn
        }

        [TypeConverter(typeof(LocalizedConverter))]
        public enum MoxieCommon
        {
            /// <summary>
            /// Each member's display text comes from LocalizedConverter; GetCommonString is the
            /// shortcut for reading it.
            /// </summary>
            About, Add, All, AllFiles, AllMediaFiles, Apply, Audio, Bytes, Cancel, Close, Column, Columns, Command,
            Copy, Customize, Cut, DataServer, Delete, Done, Edit, False, Favorites, File, Filter, Find, FlashFiles,
            Gallery, GigaBytes, Height, Help, Home, Images, ImageFiles, ImageFileTypes, Insert, Layout, Load, Media,
            MediaFile, MediaFiles, MediaFileTypes, MegaBytes, Metadata, Modify, MovieFiles, MoxieLayout, MoxiePlaylist,
            MoxieSchedule, MoxieSchedules, Name, New, Next, Note, OK, Open, Paste, PlayerNotRunning, Playlist, PressF1, 
            Preview, Properties, QuickTime, Redo, Remove, Replace, Reset, Restore, Row, Save, SaveAs, Schedule, Select, 
            SelectAll, Sheet, To, True, Undo, Unknown, Value, Version, View, Width, WindowsMedia,
            // The names 045's data manager gives its menu and button texts.
            MoCmn_Format_HeaderCopy, MoCmn_Format_HeaderSelectAll, MC_CANCEL, MC_OK, CommandCut, CommandCopy, CommandPaste,
            // The name 025's effect list gives its Cancel button.
            CancelButton,
            // The names 058's schedule and item dialogs give.
            AllFilesFilter, Important, KeywordDisplayAll, KeywordDisplayDM, KeywordDisplayLayout, KeywordDisplayMedia,
            NewItemDefaultName, None, ScheduleFilter, SchedulesFilter, SearchButtonToolTip,
            // The name 033's context menu gives.
            AddUser,
            // The names 043 and 067 give.
            HelpCommonInit, ViewMenu, PlayerStatusNotRunning,
            // The names 044's file filters and timeline tab give.
            AnyMediaFiles, History,
            // The name 010's connection check gives the status of a player whose screen is off.
            MonitorOff
        }

        /// <summary>
        /// Parses display text back into an enum, returning defaultValue for null or empty text or
        /// for any text the converter throws on; for example,
        /// "Maybe".GetEnumFromString(YesNoEnum.No) gives No if the converter rejects it.
        /// </summary>
        public static T GetEnumFromString<T>(this string value, T defaultValue)
            where T : struct
        {
            var converter = TypeDescriptor.GetConverter(typeof(T));

            if (string.IsNullOrEmpty(value))
            {
                return defaultValue;
            }

            try
            {
                var result = converter.ConvertFromString(value);
                return (T)result;
            }
            catch (Exception )
            {
                return defaultValue;
            }
        }

        public static string GetStringFromEnum<T>(this T value)
            where T : struct
        {
            // The enum's own name is the fallback, so a value with no translation still shows as,
            // for example, "Yes".
            return GetStringFromEnum(value, value.ToString());
        }

        /// <summary>
        /// Returns the converter's text, or defaultValue when conversion throws or gives null or
        /// empty text.
        /// </summary>
        public static string GetStringFromEnum<T>(this T value, string defaultValue)
            where T : struct
        {
            var converter = TypeDescriptor.GetConverter(typeof(T));

            try
            {
                var text = converter.ConvertToString(value);
                if (!string.IsNullOrEmpty(text))
                {
                    return text;
                }
            }
            catch (Exception)
            {
            }

            return defaultValue;
        }

        /// <summary>
        /// Ties ResourceEnumConverter to this assembly's Resources table; TypeDescriptor builds it
        /// from the TypeConverter attributes above, passing the enum type to this constructor.
        /// </summary>
        public class LocalizedConverter : ResourceEnumConverter
        {
            public LocalizedConverter(Type type)
                : base(type, Resources.ResourceManager)
            {
            }
        }

        /// <summary>
        /// Same lookup as GetStringFromEnum, but the fallback is the plain name "Unknown" rather
        /// than the value's own name.
        /// </summary>
        public static string GetCommonString(MoxieCommon value)
        {
            var converter = TypeDescriptor.GetConverter(typeof(MoxieCommon));

            try
            {
                var text = converter.ConvertToString(value);
                if (!string.IsNullOrEmpty(text))
                {
                    return text;
                }
            }
            catch (Exception)
            {
            }

            return MoxieCommon.Unknown.ToString();
        }

        public static string Translate(string lookupText)
        {

            // The text is looked up as a key in the current UI culture; a missing or empty entry
            // returns the key itself, so Translate("Save") gives "Save" when there is no
            // translation.
            var text = Resources.ResourceManager.GetString(lookupText, CultureManager.UICulture);
            if (!string.IsNullOrEmpty(text)) return text;

            return lookupText;
        }
    }
}
