/*
 * Converts between SearchType values and their text from the module's resources, in both
 * directions, on top of EnumToResourceStringConverter.
 */
using System;
using Daltemex.Script.Module.Core;

namespace Daltemex.Script.Editor.Module
{
    public class SearchTypeToResourceStringConverter : EnumToResourceStringConverter<SearchType>
    {
        /// <summary>
        /// Maps a resource text back to its enum by exact, case-sensitive string equality. It
        /// checks in the order Normal, Acronym, Shorthand, Wildcard, RegularExpression, so if two
        /// resources held the same text the earlier one wins. Text that matches none of them throws
        /// ArgumentException.
        /// </summary>
        protected override SearchType GetEnum(string resourceString)
        {
            if (resourceString == Daltemex.Script.Editor.Module.Properties.Resources.SearchTypeNormal)
                return SearchType.Normal;
            if (resourceString == Daltemex.Script.Editor.Module.Properties.Resources.SearchTypeAcronym)
                return SearchType.Acronym;
            if (resourceString == Daltemex.Script.Editor.Module.Properties.Resources.SearchTypeShorthand)
                return SearchType.Shorthand;
            if (resourceString == Daltemex.Script.Editor.Module.Properties.Resources.SearchTypeWildcard)
                return SearchType.Wildcard;
            if (resourceString == Daltemex.Script.Editor.Module.Properties.Resources.SearchTypeRegularExpression)
                return SearchType.RegularExpression;

            throw new ArgumentException("resourceString");
        }

        protected override string GetResourceString(SearchType value)
        {
            // Each of the five named values returns its resource text, so
            // GetEnum(GetResourceString(SearchType.Wildcard)) gives back Wildcard unless an
            // earlier resource shares that text.
            switch (value)
            {
                case SearchType.Normal:
                    return Daltemex.Script.Editor.Module.Properties.Resources.SearchTypeNormal;
                case SearchType.Acronym:
                    return Daltemex.Script.Editor.Module.Properties.Resources.SearchTypeAcronym;
                case SearchType.Shorthand:
                    return Daltemex.Script.Editor.Module.Properties.Resources.SearchTypeShorthand;
                case SearchType.Wildcard:
                    return Daltemex.Script.Editor.Module.Properties.Resources.SearchTypeWildcard;
                case SearchType.RegularExpression:
                    return Daltemex.Script.Editor.Module.Properties.Resources.SearchTypeRegularExpression;
            }

            // Reached only for a value outside the five cases, such as an integer cast to
            // SearchType.
            throw new ArgumentException("value");
        }
    }
}
