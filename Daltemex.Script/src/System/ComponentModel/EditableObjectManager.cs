/*
 * Provides two ways to snapshot an object's property values when an edit begins and restore them
 * if the edit is cancelled. The static EditableObjectManager tracks only properties marked
 * EditableProperty. It forwards the edit calls to property values and collection items that
 * implement IEditableObject instead of saving them, and for EditableCollection types it also
 * restores the item list. EditableObjectPropertyManager is created per object and saves every
 * public readable and writable instance property. With either one, CancelEdit or EndEdit on an
 * object not being edited does nothing, and a repeated BeginEdit keeps the first snapshot.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace System.ComponentModel
{

    /// <summary>
    /// Marks a property that EditableObjectManager saves at BeginEdit and writes back on
    /// CancelEdit. If the property's type implements IEditableObject, the edit calls are forwarded
    /// to its value instead.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property)]
    public class EditablePropertyAttribute : Attribute
    {
    }

    /// <summary>
    /// Marks a type whose items EditableObjectManager saves and restores; RegisterType throws if
    /// the type does not implement IList.
    /// </summary>
    public class EditableCollectionAttribute : Attribute
    {
    }

    /// <summary>
    /// The EditableObjectManager allows us to register attributes against a type to determine what 
    /// properties need to be saved for the undo functionality but without the need to do custom
    /// serialization, this makes it easier in the long run to maintain classes, and makes the classes
    /// env. Agnositic
    /// </summary>
    public static class EditableObjectManager
    {
        /// <summary>
        /// For each type, the public instance properties carrying EditablePropertyAttribute, found
        /// by reflection once and then reused. Entries are keyed by the exact runtime type, so a
        /// subclass is registered separately.
        /// </summary>
        private static Dictionary<Type, List<PropertyInfo>> registeredTypes;
        /// <summary>
        /// Objects currently being edited, each mapped to its saved values by property name; a
        /// key's presence is what marks an object as being edited. Keys use the object's own Equals
        /// and GetHashCode. Entries keep their objects alive until EndEdit or CancelEdit removes
        /// them.
        /// </summary>
        private static Dictionary<object, Dictionary<string, object>> originalStates;
        /// <summary>
        /// Registered types that carry EditableCollectionAttribute and implement IList.
        /// </summary>
        private static List<Type> editableCollectionTypes;
        /// <summary>
        /// For collection objects being edited, the items they held at BeginEdit, in enumeration
        /// order.
        /// </summary>
        private static Dictionary<object, List<object>> originalListItems;
        static EditableObjectManager()
        {
            registeredTypes = new Dictionary<Type, List<PropertyInfo>>();
            originalStates = new Dictionary<object, Dictionary<string, object>>();
            editableCollectionTypes = new List<Type>();
            originalListItems = new Dictionary<object, List<object>>();
        }
        /// <summary>
        /// Registering first guarantees the registeredTypes entry the loop reads. Only the first
        /// BeginEdit for an object has any effect; later calls before EndEdit or CancelEdit neither
        /// replace the snapshot nor forward again.
        /// </summary>
        public static void BeginEdit(object obj)
        {
            RegisterType(obj.GetType());

            if (!originalStates.ContainsKey(obj))
            {
                var priorState = new Dictionary<string, object>();
                foreach (var property in registeredTypes[obj.GetType()])
                {
                    // A property whose type implements IEditableObject is not saved; its current
                    // value starts its own edit, and a null value is skipped. CancelEdit and
                    // EndEdit apply the same type test, so they never look such a property up in
                    // the saved values.
                    if (typeof(IEditableObject).IsAssignableFrom(property.PropertyType))
                    {
                        var editableObj = property.GetValue(obj, null) as IEditableObject;
                        if (editableObj != null)
                        {
                            editableObj.BeginEdit();
                        }
                    }
                    else
                    {
                        // A reference-type value is stored as a reference, so CancelEdit puts back
                        // the same instance, not its earlier contents.
                        priorState.Add(property.Name, property.GetValue(obj, null));
                    }
                }
                if (editableCollectionTypes.Contains(obj.GetType()))
                {
                    var priorListItems = new List<object>();
                    foreach (var item in (IEnumerable)obj)
                    {
                        if (typeof(IEditableObject).IsAssignableFrom(item.GetType()))
                        {
                            var editableObj = item as IEditableObject;
                            if (editableObj != null)
                            {
                                editableObj.BeginEdit();
                            }
                        }
                        priorListItems.Add(item);
                    }
                    originalListItems.Add(obj, priorListItems);
                }

                // Recorded last, so an exception while reading properties or items leaves no
                // record for the object.
                originalStates.Add(obj, priorState);
            }
        }

        /// <summary>
        /// Writes each saved value back through the property setter, so every saved editable
        /// property must be writable; values are restored in reflection order.
        /// </summary>
        public static void CancelEdit(object obj)
        {
            RegisterType(obj.GetType());

            if (originalStates.ContainsKey(obj))
            {
                var originalState = originalStates[obj];

                foreach (var property in registeredTypes[obj.GetType()])
                {
                    if (typeof(IEditableObject).IsAssignableFrom(property.PropertyType))
                    {
                        var editableObj = property.GetValue(obj, null) as IEditableObject;
                        if (editableObj != null)
                        {
                            editableObj.CancelEdit();
                        }
                    }
                    else
                    {
                        // The name lookup matches the keys BeginEdit stored, because both loops
                        // run over the same registered property list.
                        property.SetValue(obj, originalState[property.Name], null);
                    }
                }

                if (editableCollectionTypes.Contains(obj.GetType()))
                {
                    //When editing a DataCellCollection, it's possible that a new cell was added then deleted.
                    //To handle this we need to remove the new cell from the collection and cancel the edit.
                    var priorListItems = originalListItems[obj];
                    var objList = obj as IList;


                    // Both the saved items and the current items receive CancelEdit, so an item
                    // added during the edit is reverted too; an item in both lists receives it
                    // from each loop.
                    foreach (var item in priorListItems)
                    {
                        if (typeof(IEditableObject).IsAssignableFrom(item.GetType()))
                        {
                            var editableObj = item as IEditableObject;
                            if (editableObj != null)
                            {
                                editableObj.CancelEdit();
                            }
                        }
                    }

                    foreach (var item in objList)
                    {
                        if (typeof(IEditableObject).IsAssignableFrom(item.GetType()))
                        {
                            var editableObj = item as IEditableObject;
                            if (editableObj != null)
                            {
                                editableObj.CancelEdit();
                            }
                        }
                    }

                    // Rebuilding from the snapshot drops items added during the edit and restores
                    // removed ones in their saved order, and the Contains check keeps a repeated
                    // saved item from being added twice. Example: saved [a, b] and current [a, c]
                    // become [a, b], with c cancelled.
                    objList.Clear();
                    foreach (var item in priorListItems)
                    {
                        if (!objList.Contains(item))
                        {
                            objList.Add(item);
                        }
                    }
                    // Removing both records ends the edit, so a later CancelEdit or EndEdit on the
                    // object does nothing until the next BeginEdit.
                    originalListItems.Remove(obj);
                }

                originalStates.Remove(obj);
            }
        }

        /// <summary>
        /// Keeps the current values. It only forwards EndEdit to IEditableObject properties and,
        /// for collections, to the current items, then drops the snapshot.
        /// </summary>
        public static void EndEdit(object obj)
        {
            RegisterType(obj.GetType());

            if (originalStates.ContainsKey(obj))
            {
                foreach (var property in registeredTypes[obj.GetType()])
                {
                    if (typeof(IEditableObject).IsAssignableFrom(property.PropertyType))
                    {
                        var editableObj = property.GetValue(obj, null) as IEditableObject;
                        if (editableObj != null)
                        {
                            editableObj.EndEdit();
                        }
                    }
                }

                if (editableCollectionTypes.Contains(obj.GetType()))
                {
                    foreach (var item in (IEnumerable)obj)
                    {
                        if (typeof(IEditableObject).IsAssignableFrom(item.GetType()))
                        {
                            var editableObj = item as IEditableObject;
                            if (editableObj != null)
                            {
                                editableObj.EndEdit();
                            }
                        }
                    }
                    originalListItems.Remove(obj);
                }

                originalStates.Remove(obj);
            }
        }

        public static bool IsTypeRegistered(Type type)
        {
            return registeredTypes.ContainsKey(type);
        }

        /// <summary>
        /// Calls after the first for a type do nothing. Only public instance properties are
        /// scanned, so a non-public property with the attribute is ignored. The property list is
        /// stored before the collection check, so if that check throws, the type stays registered
        /// as a non-collection and later calls for it do not throw.
        /// </summary>
        public static void RegisterType(Type type)
        {
            if (!IsTypeRegistered(type))
            {
                var properties = new List<PropertyInfo>();
                foreach (var property in type.GetProperties(BindingFlags.Public | BindingFlags.Instance))
                {
                    if (property.GetCustomAttributes(typeof(EditablePropertyAttribute), true).Length > 0)
                    {
                        properties.Add(property);
                    }
                }
                registeredTypes.Add(type, properties);
                // Looks up the attribute with inherit set to true, so a subclass of a marked type
                // is also treated as an editable collection.
                if (type.GetCustomAttributes(typeof(EditableCollectionAttribute), true).Length > 0)
                {
                    if (!typeof(IList).IsAssignableFrom(type))
                    {
                        throw new Exception("Type '" + type.Name + "' does not implement IList. This is required to use the EditableCollection attribute.");
                    }
                    editableCollectionTypes.Add(type);
                }
            }
        }

    }


    /// <summary>
    /// Keeps the edit snapshot for one object inside the instance rather than in shared state. It
    /// covers every public instance property with both a getter and a setter, marked or not. Values
    /// are saved by reference, not copied.
    /// </summary>
    public class EditableObjectPropertyManager
    {
        /// <summary>
        /// Saved values by property name; filled only between BeginEdit and EndEdit or CancelEdit.
        /// </summary>
        private readonly Dictionary<string, object> _Values = new Dictionary<string, object>();

        private object _Object;

        public object Object
        {
            get
            {
                return _Object;
            }
            private set
            {
                _Object = value;
            }
        }

        private bool _IsEditing;

        public bool IsEditing
        {
            get
            {
                return _IsEditing;
            }
            private set
            {
                _IsEditing = value;
            }
        }
        /// <summary>
        /// A null obj throws before any state is built; the type's properties are cached before
        /// Object is set.
        /// </summary>
        public EditableObjectPropertyManager(object obj)
        {
            if (obj == null)
            {
                throw new ArgumentNullException("obj");
            }

            SetupProperties(obj);

            Object = obj;
        }

        /// <summary>
        /// A BeginEdit while already editing is ignored, so the first snapshot stays until EndEdit
        /// or CancelEdit.
        /// </summary>
        public void BeginEdit()
        {
            if (!IsEditing)
            {
                _Values.Clear();

                foreach (var prop in GetProperties())
                {
                    _Values.Add(prop.Name, prop.GetValue(Object, null));
                }

                IsEditing = true;
            }
        }

        /// <summary>
        /// Writes back every saved value through its setter in reflection order, then ends the
        /// edit; without a prior BeginEdit it does nothing.
        /// </summary>
        public void CancelEdit()
        {
            if (IsEditing)
            {
                foreach (var prop in GetProperties())
                {
                    prop.SetValue(Object, _Values[prop.Name], null);
                }

                _Values.Clear();

                IsEditing = false;
            }
        }

        /// <summary>
        /// Keeps the current values and discards the snapshot.
        /// </summary>
        public void EndEdit()
        {
            if (IsEditing)
            {
                _Values.Clear();

                IsEditing = false;
            }
        }

        /// <summary>
        /// Shared by all instances and keyed by runtime type, so reflection runs once per type;
        /// SetupProperties locks it while checking and adding.
        /// </summary>
        private static readonly Dictionary<Type, PropertyInfo[]> _TypeProperties = new Dictionary<Type, PropertyInfo[]>();

        private static void SetupProperties(object obj)
        {
            SetupProperties(obj.GetType());
        }

        private static void SetupProperties(Type t)
        {
            lock (_TypeProperties)
            {
                if (!_TypeProperties.ContainsKey(t))
                {
                    // Keeps only properties with both a getter and a setter, because CancelEdit
                    // must write back what BeginEdit read.
                    var props = from prop in t.GetProperties(BindingFlags.Public | BindingFlags.Instance)
                                where prop.CanRead && prop.CanWrite
                                select prop;

                    _TypeProperties.Add(t, props.ToArray());
                }
            }
        }

        /// <summary>
        /// Depends on the constructor having cached the type of Object; entries are never removed.
        /// </summary>
        private PropertyInfo[] GetProperties()
        {
            return _TypeProperties[Object.GetType()];
        }
    }

}
