// Stand-in for the layout engine's serializer (Daltemex.Presentation.Markup.ZoneSerializer): zones, actions,
// transitions, selectors and converters are written as XAML and read back as they were. The designers copy, paste,
// undo and save through it. Data references are written by their converter and bound, on reading, to the data
// sources the reading designer hands over (an IDataSourceProvider among the given services).
using System;
using System.Windows.Markup;
using Daltemex.Presentation.Data;

namespace Daltemex.Presentation.Markup
{
    public static class ZoneSerializer
    {
        /// <summary>The object as XAML (null for null).</summary>
        public static string Serialize(object value)
        {
            return value == null ? null : XamlWriter.Save(value);
        }

        /// <summary>Reads what Serialize wrote; references are bound to the data sources among the services.</summary>
        public static object Deserialize(string xaml, IServiceProvider services)
        {
            if (string.IsNullOrEmpty(xaml))
                return null;
            var previous = ValueReferenceConverter.LoadingSources;
            ValueReferenceConverter.LoadingSources = services == null ? null : services.GetService(typeof(IDataSourceProvider)) as IDataSourceProvider;
            try
            {
                return XamlReader.Parse(xaml);
            }
            finally
            {
                ValueReferenceConverter.LoadingSources = previous;
            }
        }

        public static T Deserialize<T>(string xaml, IServiceProvider services)
        {
            return (T)Deserialize(xaml, services);
        }
    }
}
