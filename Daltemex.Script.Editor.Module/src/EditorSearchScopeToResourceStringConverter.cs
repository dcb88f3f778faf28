/*
 * Maps EditorSearchScope values to localized resource strings for WPF bindings and maps them back.
 * Convert returns an empty string for null or for members without a string, and ConvertBack falls
 * back to Document for null or unmatched text.
 */
using System;
using System.CodeDom.Compiler;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using QuaneniaSoftware.Windows.Controls.SyntaxEditor;
using Daltemex.Script.Editor.Module.Properties;

namespace Daltemex.Script.Editor.Module
{
    public class EditorSearchScopeToResourceStringConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            EditorSearchScope? e = null;
            if (value is EditorSearchScope)
                e = (EditorSearchScope)value;

            if (value == null)
                return string.Empty;

            // Only Document and Selection have resource strings; any other member of the enum
            // shows as empty.
            switch (e.Value)
            {
                case EditorSearchScope.Document:
                    return Resources.SearchScopeDocument;
                case EditorSearchScope.Selection:
                    return Resources.SearchScopeSelection;
                default:
                    return string.Empty;
            }
        }
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var text = value as string;

            if (value == null)
                return EditorSearchScope.Document;

            // The comparison is ordinal against the current resource values, so text differing in
            // case maps to Document.
            if(text == Resources.SearchScopeDocument)
                return EditorSearchScope.Document;
            if (text == Resources.SearchScopeSelection)
                return EditorSearchScope.Selection;

            return EditorSearchScope.Document;
        }
    }
}
