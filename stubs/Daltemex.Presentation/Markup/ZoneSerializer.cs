// Stand-in for the layout engine's serializer (Daltemex.Presentation.Markup.ZoneSerializer): zones, actions,
// transitions, selectors and converters are written as XAML and read back as they were. The designers copy, paste,
// undo and save through it. Data references are written by their converter and bound, on reading, to the data
// sources the reading designer hands over (an IDataSourceProvider among the given services).
using System;
using System.Windows.Markup;
using Daltemex.Presentation.Data;

namespace Daltemex.Presentation.Markup
{
    public static partial class ZoneSerializer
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

namespace Daltemex.Presentation.Markup
{
    /// <summary>Actions copied and pasted between events: written and read as XAML by the zone serializer.</summary>
    public static class ActionSerializer
    {
        public static string Serialize(ActionCollection actions)
        {
            return ZoneSerializer.Serialize(actions);
        }

        /// <summary>Reads the actions (an ActionCollection), binding their references to the data sources given.</summary>
        public static object Deserialize(string xml, Daltemex.Presentation.Data.IDataSourceProvider dataSources)
        {
            return ZoneSerializer.Deserialize(xml, dataSources == null ? null : new SingleServiceProvider(dataSources));
        }

        sealed class SingleServiceProvider : IServiceProvider
        {
            readonly object _Service;

            public SingleServiceProvider(object service)
            {
                _Service = service;
            }

            public object GetService(Type serviceType)
            {
                return serviceType.IsInstanceOfType(_Service) ? _Service : null;
            }
        }
    }
}
