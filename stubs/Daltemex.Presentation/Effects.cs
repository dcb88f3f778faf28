// Stand-in for the layout engine's effect library (Daltemex.Presentation.Effects): the effects a zone can be drawn with
// (found once when a module starts) and their display names.
using System;
using System.Globalization;
using System.Linq;
using System.Windows.Data;
using System.Windows.Media.Effects;

namespace Daltemex.Presentation.Effects
{
    public static class EffectLibrary
    {
        static Type[] _Types;

        /// <summary>The effect types of the loaded assemblies.</summary>
        public static Type[] Types
        {
            get { return _Types ?? (_Types = Find()); }
        }

        public static void Initialize()
        {
            _Types = Find();
        }

        static Type[] Find()
        {
            return AppDomain.CurrentDomain.GetAssemblies().SelectMany(a =>
            {
                try { return a.GetTypes(); }
                catch (System.Reflection.ReflectionTypeLoadException e) { return e.Types.Where(t => t != null).ToArray(); }
            }).Where(t => typeof(Effect).IsAssignableFrom(t) && !t.IsAbstract).ToArray();
        }
    }

    /// <summary>An effect's display name: its type's name without "Effect" (BlurEffect: Blur).</summary>
    public class EffectConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value == null)
                return string.Empty;
            var name = value.GetType().Name;
            return name.EndsWith("Effect", StringComparison.Ordinal) && name.Length > 6 ? name.Substring(0, name.Length - 6) : name;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
