/*
 * Builds two in-memory assemblies only when the runtime asks for them, by answering the
 * AppDomain's AssemblyResolve event for PresentationCore and PresentationFramework. Register
 * attaches the handler once. The first failed load of either name builds the matching assembly
 * through BuildCore or BuildFramework and keeps it in its field, so every later request gets that
 * same instance. BuildFramework uses Interface for the two converter interfaces and Getter for
 * ValidationResult's read-only properties. ValidationResult is created before ValidationRule so
 * that Validate can name it as its return type.
 */
using System;
using System.Globalization;
using System.Reflection;
using System.Reflection.Emit;

/// <summary>
/// Test support, not a stand-in of the program: Mono has no PresentationCore or PresentationFramework, and the
/// builder's converters and validation rules implement WPF's converter interfaces and rule class, its helpers keep
/// cursors in fields, one converter answers a Visibility, and the designer's property manager takes an animation. For
/// those classes to load in a test, Mono's requests for the two assemblies are answered with dynamic assemblies holding
/// only these types (same names and members); nothing of a window is in them. Mono remembers a reference it could not
/// resolve, so Register runs before any of them loads and the tests name no WPF type themselves, but in a signature
/// they implement.
/// </summary>
internal static class WpfTypes
{
    /// <summary>
    /// _Core and _Framework hold each built assembly, so a second resolve of the same name returns
    /// the same Assembly instead of a second assembly with distinct types of the same names.
    /// </summary>
    private static Assembly _Core;
    private static Assembly _Framework;
    /// <summary>
    /// _Registered makes Register idempotent: a test class calls it in its constructor for every
    /// test, and without the flag each call would add another handler.
    /// </summary>
    private static bool _Registered;

    public static void Register()
    {
        if (_Registered)
        {
            return;
        }
        _Registered = true;
        // The handler runs only for names the runtime could not resolve itself; returning null for
        // any other name lets that load fail as it would without the handler.
        AppDomain.CurrentDomain.AssemblyResolve += (sender, e) =>
        {
            // e.Name is a full display name that may carry Version, Culture and PublicKeyToken, so
            // AssemblyName parses it and only the simple name is matched, whatever version is
            // requested.
            switch (new AssemblyName(e.Name).Name)
            {
                case "PresentationCore":
                    return _Core ?? (_Core = BuildCore());
                case "PresentationFramework":
                    return _Framework ?? (_Framework = BuildFramework());
                default:
                    return null;
            }
        };
    }

    /// <summary>
    /// Defines a dynamic assembly and its one module under the same name; AssemblyBuilderAccess.Run
    /// keeps it in memory only, so it cannot be saved to disk.
    /// </summary>
    private static ModuleBuilder Module(string name)
    {
        return AppDomain.CurrentDomain.DefineDynamicAssembly(new AssemblyName(name), AssemblyBuilderAccess.Run).DefineDynamicModule(name);
    }

    private static Assembly BuildCore()
    {
        var module = Module("PresentationCore");
        // The enum's underlying type is int, with Visible 0, Hidden 1 and Collapsed 2, the values
        // WPF's Visibility uses.
        var visibility = module.DefineEnum("System.Windows.Visibility", TypeAttributes.Public, typeof(int));
        visibility.DefineLiteral("Visible", 0);
        visibility.DefineLiteral("Hidden", 1);
        visibility.DefineLiteral("Collapsed", 2);
        visibility.CreateType();
        // Cursor and AnimationTimeline have no members: code that only keeps them in fields or
        // takes them as parameters needs the type to exist, not to work, and AnimationTimeline is
        // abstract, so nothing creates one.
        module.DefineType("System.Windows.Input.Cursor", TypeAttributes.Public | TypeAttributes.Sealed).CreateType();
        module.DefineType("System.Windows.Media.Animation.AnimationTimeline", TypeAttributes.Public | TypeAttributes.Abstract).CreateType();
        return module.Assembly;
    }

    private static Assembly BuildFramework()
    {
        var module = Module("PresentationFramework");
        // The two interfaces differ only in parameter and return types: IValueConverter converts
        // one value with one target Type, while IMultiValueConverter takes an object array and its
        // ConvertBack returns an object array for a Type array.
        Interface(module, "System.Windows.Data.IValueConverter", typeof(object), typeof(object), typeof(Type));
        Interface(module, "System.Windows.Data.IMultiValueConverter", typeof(object[]), typeof(object[]), typeof(Type[]));

        var attribute = module.DefineType("System.Windows.Data.ValueConversionAttribute", TypeAttributes.Public | TypeAttributes.Sealed, typeof(Attribute));
        // Attribute's parameterless constructor is protected, so it is looked up with the
        // NonPublic binding flag.
        var baseConstructor = typeof(Attribute).GetConstructor(BindingFlags.NonPublic | BindingFlags.Instance, null, Type.EmptyTypes, null);
        // The constructor takes the source and target types but stores neither; chaining to
        // Attribute's constructor is enough for the attribute to be applied and read back.
        var il = attribute.DefineConstructor(MethodAttributes.Public, CallingConventions.Standard, new[] { typeof(Type), typeof(Type) }).GetILGenerator();
        il.Emit(OpCodes.Ldarg_0);
        il.Emit(OpCodes.Call, baseConstructor);
        il.Emit(OpCodes.Ret);
        attribute.CreateType();

        // ValidationResult(bool isValid, object errorContent): IsValid, ErrorContent, ValidResult.
        var result = module.DefineType("System.Windows.Controls.ValidationResult", TypeAttributes.Public);
        var isValid = result.DefineField("_IsValid", typeof(bool), FieldAttributes.Private);
        var errorContent = result.DefineField("_ErrorContent", typeof(object), FieldAttributes.Private);
        // _ValidResult is static and typed as the type being built, so one shared instance backs
        // the ValidResult property.
        var validResult = result.DefineField("_ValidResult", result, FieldAttributes.Private | FieldAttributes.Static);
        var constructor = result.DefineConstructor(MethodAttributes.Public, CallingConventions.Standard, new[] { typeof(bool), typeof(object) });
        il = constructor.GetILGenerator();
        // Argument 0 is the instance: after object's constructor runs, argument 1 goes to _IsValid
        // and argument 2 to _ErrorContent.
        il.Emit(OpCodes.Ldarg_0);
        il.Emit(OpCodes.Call, typeof(object).GetConstructor(Type.EmptyTypes));
        il.Emit(OpCodes.Ldarg_0);
        il.Emit(OpCodes.Ldarg_1);
        il.Emit(OpCodes.Stfld, isValid);
        il.Emit(OpCodes.Ldarg_0);
        il.Emit(OpCodes.Ldarg_2);
        il.Emit(OpCodes.Stfld, errorContent);
        il.Emit(OpCodes.Ret);
        // The type initializer creates ValidResult once, as new ValidationResult(true, null),
        // before the type is first used.
        il = result.DefineTypeInitializer().GetILGenerator();
        il.Emit(OpCodes.Ldc_I4_1);
        il.Emit(OpCodes.Ldnull);
        il.Emit(OpCodes.Newobj, constructor);
        il.Emit(OpCodes.Stsfld, validResult);
        il.Emit(OpCodes.Ret);
        Getter(result, "IsValid", isValid);
        Getter(result, "ErrorContent", errorContent);
        Getter(result, "ValidResult", validResult);
        // resultType is the finished type, which the Validate signature below uses as its return
        // type.
        var resultType = result.CreateType();

        var rule = module.DefineType("System.Windows.Controls.ValidationRule", TypeAttributes.Public | TypeAttributes.Abstract);
        // The protected (Family) parameterless constructor lets the tested rule classes derive
        // from ValidationRule and call their base constructor.
        il = rule.DefineConstructor(MethodAttributes.Family, CallingConventions.Standard, Type.EmptyTypes).GetILGenerator();
        il.Emit(OpCodes.Ldarg_0);
        il.Emit(OpCodes.Call, typeof(object).GetConstructor(Type.EmptyTypes));
        il.Emit(OpCodes.Ret);
        // Validate is abstract and virtual, so every derived rule must override it: it takes a
        // value and a culture and returns a ValidationResult.
        rule.DefineMethod("Validate", MethodAttributes.Public | MethodAttributes.Abstract | MethodAttributes.Virtual | MethodAttributes.HideBySig | MethodAttributes.NewSlot,
            resultType, new[] { typeof(object), typeof(CultureInfo) });
        rule.CreateType();
        return module.Assembly;
    }

    /// <summary>A converter interface: Convert(value, type, parameter, culture) and ConvertBack.</summary>
    private static void Interface(ModuleBuilder module, string name, Type convertValue, Type backResult, Type backTypes)
    {
        var type = module.DefineType(name, TypeAttributes.Public | TypeAttributes.Interface | TypeAttributes.Abstract);
        // Interface methods must be abstract and virtual; NewSlot and HideBySig match the way C#
        // emits interface members.
        const MethodAttributes attributes = MethodAttributes.Public | MethodAttributes.Abstract | MethodAttributes.Virtual | MethodAttributes.HideBySig | MethodAttributes.NewSlot;
        type.DefineMethod("Convert", attributes, typeof(object), new[] { convertValue, typeof(Type), typeof(object), typeof(CultureInfo) });
        type.DefineMethod("ConvertBack", attributes, backResult, new[] { typeof(object), backTypes, typeof(object), typeof(CultureInfo) });
        type.CreateType();
    }

    private static void Getter(TypeBuilder type, string name, FieldBuilder field)
    {
        // The getter is named get_ plus the property name, is marked SpecialName, is static
        // exactly when the field is, and returns the field's type.
        var method = type.DefineMethod("get_" + name, MethodAttributes.Public | MethodAttributes.SpecialName | MethodAttributes.HideBySig
            | (field.IsStatic ? MethodAttributes.Static : 0), field.FieldType, Type.EmptyTypes);
        var il = method.GetILGenerator();
        // A static field is loaded with Ldsfld and needs no instance; an instance field first
        // pushes the instance (Ldarg_0) and then reads it with Ldfld.
        if (field.IsStatic)
        {
            il.Emit(OpCodes.Ldsfld, field);
        }
        else
        {
            il.Emit(OpCodes.Ldarg_0);
            il.Emit(OpCodes.Ldfld, field);
        }
        il.Emit(OpCodes.Ret);
        // Binding the getter to a property of the same name lets callers read IsValid,
        // ErrorContent and ValidResult as properties.
        type.DefineProperty(name, PropertyAttributes.None, field.FieldType, Type.EmptyTypes).SetGetMethod(method);
    }
}
