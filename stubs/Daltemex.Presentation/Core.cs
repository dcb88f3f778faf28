// Stand-in for the layout engine's core (namespace Daltemex.Presentation of the player's layout renderer, which
// is not in the suite): the dependency-property helper the other stand-ins register their properties with,
// the property kinds and bindings the designers set, the item lists they select through, and the engine's
// property registry (which properties an element type owns).
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Reflection;
using System.Windows;

namespace Daltemex.Presentation
{
    /// <summary>How a property of a zone gets its value: set, bound to data, an expression or an animation.</summary>
    public enum PropertyType
    {
        Static,
        DataBound,
        Expression,
        Animated,
        // No kind (017's property dialog asks for it on a command that is neither value nor binding).
        Unset = -1,
        // The names other versions of the designers give the same kinds.
        Standard = Static,
        Data = DataBound,
        Dynamic = DataBound,
        Binding = DataBound,
        Bindable = DataBound,
        PropertyBinding = DataBound,
        Animation = Animated,
        // The names the Layout Designer gives the same kinds: a value set directly (a number, a pixel location, a local
        // text or file, content, a value picked in a dialog), one bound to data, an animated one.
        Direct = Static,
        Custom = Static,
        Number = Static,
        PixelTrueLocation = Static,
        Local = Static,
        File = Static,
        Content = Static,
        DataDialog = Static,
        DataBinding = DataBound,
        DataReference = DataBound,
        Database = DataBound,
        Animator = Animated,
        /// <summary>No kind (a change of kind asked for without one).</summary>
        Undefined = -1
    }

    /// <summary>
    /// Registers the dependency properties of the stand-in's elements and lists, per owner type, the properties an
    /// element type owns (its own and its base types').
    /// </summary>
    public static class PropertyManager
    {
        static readonly Dictionary<Type, List<DependencyProperty>> _Owned = new Dictionary<Type, List<DependencyProperty>>();

        public static DependencyProperty Register<TValue>(string name, Type owner, object defaultValue = null, PropertyChangedCallback changed = null)
        {
            var metadata = new FrameworkPropertyMetadata(defaultValue ?? (typeof(TValue).IsValueType ? Activator.CreateInstance(typeof(TValue)) : null), changed);
            var property = DependencyProperty.Register(name, typeof(TValue), owner, metadata);
            lock (_Owned)
            {
                if (!_Owned.TryGetValue(owner, out var list))
                    _Owned[owner] = list = new List<DependencyProperty>();
                list.Add(property);
            }
            return property;
        }

        /// <summary>The engine properties the type owns, its base types' included.</summary>
        public static IEnumerable<DependencyProperty> GetPropertiesForOwner(Type ownerType)
        {
            var result = new List<DependencyProperty>();
            for (var type = ownerType; type != null; type = type.BaseType)
            {
                // Running the type's static constructor registers its properties.
                System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(type.TypeHandle);
                lock (_Owned)
                {
                    if (_Owned.TryGetValue(type, out var list))
                        result.AddRange(list);
                }
            }
            return result;
        }

        public static DependencyProperty GetProperty(Type ownerType, string name)
        {
            return GetPropertiesForOwner(ownerType).FirstOrDefault(p => p.Name == name);
        }
    }
}

namespace Daltemex.Presentation.Controls
{
    /// <summary>A list the designers select items through (observable, with a change notice).</summary>
    public interface IItemList<T> : IList<T>, System.Collections.Specialized.INotifyCollectionChanged
    {
    }

    /// <summary>An observable item list.</summary>
    public class ItemList<T> : ObservableCollection<T>, IItemList<T>
    {
        public ItemList()
        {
        }

        public ItemList(IEnumerable<T> items) : base(items)
        {
        }
    }
}
