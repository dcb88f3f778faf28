/*
 * Holds the category locator strings that descriptors refer to, and builds an ICategory for a
 * locator, reading its display name from the category resource table under the locator plus
 * "DisplayName".
 */
using Daltemex.Moxie.PropertyEditor;
using Daltemex.Presentation.Design.Resources;
using System.Globalization;

namespace Daltemex.Presentation.Design
{
    static class CategorySettings
    {
        internal const string ContentCategoryLocator = "Content";
        internal const string SizePositionCategoryLocator = "SizeAndPosition";

        internal const string ReflectionCategoryLocator = "Reflection";


        internal const string ChartAppearanceCategoryLocator = "ChartAppearance";
        internal const string ChartDataPointsCategoryLocator = "ChartDataPoints";
        internal const string ChartConstantLineCategoryLocator = "ChartConstantLine";
        internal const string ChartAxisCategoryLocator = "ChartAxis";
        internal const string ChartAxisXPrimaryCategoryLocator = "ChartAxisXPrimary";
        internal const string ChartAxisYPrimaryCategoryLocator = "ChartAxisYPrimary";

        private const string ResourceDisplayNameSuffix = "DisplayName";
        private const string ResourceDescriptionSuffix = "Description";

        public static ICategory GetCategory(string categoryName)
        {
            var cat = new Category(categoryName);

            // For example "SizeAndPosition" gives the key "SizeAndPositionDisplayName", formatted
            // with InvariantCulture so the key never depends on culture. GetString returns null
            // for an absent key, leaving DisplayName null. Each call creates a new Category
            // object.
            string strResourceDisplayName = string.Format(CultureInfo.InvariantCulture, "{0}{1}", categoryName, ResourceDisplayNameSuffix);

            cat.DisplayName = PropertyDialogCategoryResources.ResourceManager.GetString(strResourceDisplayName);

            return cat;
        }
    }
}
