/*
 * Builds, on first request, an in-memory assembly named PresentationFramework with a handful of
 * framework types and answers the runtime's assembly resolution with it, so code compiled against
 * that assembly can load in tests. Register must be called before such code is first touched,
 * since the types are only supplied once the resolve handler is in place. Validate reaches a
 * rule's Validate and the returned result's properties through reflection, because the tests
 * cannot name the generated types at compile time.
 */
using System;
using System.Globalization;
using System.Reflection;
using System.Reflection.Emit;

namespace Daltemex.MapBuilder.Tests
{
    /// <summary>
    /// Test support, not a stand-in of the program: Mono has no PresentationFramework, and 017's validation rules and
    /// thumb-state converter derive from its ValidationRule and implement its IMultiValueConverter (025's converters its
    /// IValueConverter, giving back its Binding.DoNothing). For them to load in a test, that assembly is answered, when
    /// Mono asks for it, with a dynamic assembly holding only ValidationRule, ValidationResult, IMultiValueConverter,
    /// IValueConverter and Binding.DoNothing (same names and members). The tests name none of these types.
    /// </summary>
    internal static class WpfTypes
    {
        /// <summary>
        /// Built lazily on the first resolve request and reused afterwards, so every request gets
        /// the same assembly and each type keeps a single identity.
        /// </summary>
        private static Assembly _Framework;
        /// <summary>
        /// Keeps the handler from being added a second time when Register is called again.
        /// </summary>
        private static bool _Registered;

        public static void Register()
        {
            if (_Registered)
                return;
            _Registered = true;
            // Compares only the simple name, so a request carrying any version or key still
            // matches; returning null leaves every other request to normal resolution.
            AppDomain.CurrentDomain.AssemblyResolve += (sender, e) =>
                new AssemblyName(e.Name).Name == "PresentationFramework" ? (_Framework ?? (_Framework = Build())) : null;
        }

        /// <summary>The result of a rule's Validate: whether the value is valid, and the error.</summary>
        public static Tuple<bool, object> Validate(object rule, object value)
        {
            // Looks up Validate(object, CultureInfo) on the rule's runtime type and calls it with
            // the invariant culture.
            var result = rule.GetType().GetMethod("Validate", new[] { typeof(object), typeof(CultureInfo) }).Invoke(rule, new[] { value, CultureInfo.InvariantCulture });
            // IsValid and ErrorContent are read by name, so this works with whichever
            // ValidationResult type the rule returns.
            return Tuple.Create((bool)result.GetType().GetProperty("IsValid").GetValue(result), result.GetType().GetProperty("ErrorContent").GetValue(result));
        }

        private static Assembly Build()
        {
            // Run access keeps the assembly in memory only; it is never written to disk.
            var assembly = AppDomain.CurrentDomain.DefineDynamicAssembly(new AssemblyName("PresentationFramework"), AssemblyBuilderAccess.Run);
            var module = assembly.DefineDynamicModule("PresentationFramework");

            // Defined first because ValidationRule's Validate below uses it as its return type.
            var result = module.DefineType("System.Windows.Controls.ValidationResult", TypeAttributes.Public | TypeAttributes.Class);
            var isValid = result.DefineField("_IsValid", typeof(bool), FieldAttributes.Private);
            var errorContent = result.DefineField("_ErrorContent", typeof(object), FieldAttributes.Private);
            // A static field typed as the type being built, filled by the type initializer below.
            var validResult = result.DefineField("_ValidResult", result, FieldAttributes.Private | FieldAttributes.Static);
            // The (bool, object) constructor calls object's constructor, then stores the first
            // argument in _IsValid and the second in _ErrorContent.
            var constructor = result.DefineConstructor(MethodAttributes.Public, CallingConventions.Standard, new[] { typeof(bool), typeof(object) });
            var il = constructor.GetILGenerator();
            il.Emit(OpCodes.Ldarg_0);
            il.Emit(OpCodes.Call, typeof(object).GetConstructor(Type.EmptyTypes));
            il.Emit(OpCodes.Ldarg_0);
            il.Emit(OpCodes.Ldarg_1);
            il.Emit(OpCodes.Stfld, isValid);
            il.Emit(OpCodes.Ldarg_0);
            il.Emit(OpCodes.Ldarg_2);
            il.Emit(OpCodes.Stfld, errorContent);
            il.Emit(OpCodes.Ret);
            Getter(result, "IsValid", isValid, false);
            Getter(result, "ErrorContent", errorContent, false);
            Getter(result, "ValidResult", validResult, true);
            // The type initializer pushes true and null, constructs a result from them and stores
            // it in ValidResult.
            il = result.DefineTypeInitializer().GetILGenerator();
            il.Emit(OpCodes.Ldc_I4_1);
            il.Emit(OpCodes.Ldnull);
            il.Emit(OpCodes.Newobj, constructor);
            il.Emit(OpCodes.Stsfld, validResult);
            il.Emit(OpCodes.Ret);
            result.CreateType();

            // Members of an abstract class or interface must be abstract and virtual; NewSlot and
            // HideBySig give each one its own slot.
            const MethodAttributes Abstract = MethodAttributes.Public | MethodAttributes.Abstract | MethodAttributes.Virtual | MethodAttributes.HideBySig | MethodAttributes.NewSlot;
            var rule = module.DefineType("System.Windows.Controls.ValidationRule", TypeAttributes.Public | TypeAttributes.Abstract | TypeAttributes.Class);
            // A protected default constructor lets rules in other assemblies derive from the class
            // and call the base constructor.
            rule.DefineDefaultConstructor(MethodAttributes.Family);
            rule.DefineMethod("Validate", Abstract, result, new[] { typeof(object), typeof(CultureInfo) });
            rule.CreateType();

            var converter = module.DefineType("System.Windows.Data.IMultiValueConverter", TypeAttributes.Public | TypeAttributes.Interface | TypeAttributes.Abstract);
            // The multi-value form: Convert takes an array of values and target type, and
            // ConvertBack returns an array for an array of target types.
            converter.DefineMethod("Convert", Abstract, typeof(object), new[] { typeof(object[]), typeof(Type), typeof(object), typeof(CultureInfo) });
            converter.DefineMethod("ConvertBack", Abstract, typeof(object[]), new[] { typeof(object), typeof(Type[]), typeof(object), typeof(CultureInfo) });
            converter.CreateType();

            var valueConverter = module.DefineType("System.Windows.Data.IValueConverter", TypeAttributes.Public | TypeAttributes.Interface | TypeAttributes.Abstract);
            valueConverter.DefineMethod("Convert", Abstract, typeof(object), new[] { typeof(object), typeof(Type), typeof(object), typeof(CultureInfo) });
            valueConverter.DefineMethod("ConvertBack", Abstract, typeof(object), new[] { typeof(object), typeof(Type), typeof(object), typeof(CultureInfo) });
            valueConverter.CreateType();

            var binding = module.DefineType("System.Windows.Data.Binding", TypeAttributes.Public | TypeAttributes.Class);
            // Given a fresh object in the type initializer, so DoNothing can only equal itself and
            // works as a marker compared by reference.
            var doNothing = binding.DefineField("DoNothing", typeof(object), FieldAttributes.Public | FieldAttributes.Static | FieldAttributes.InitOnly);
            il = binding.DefineTypeInitializer().GetILGenerator();
            il.Emit(OpCodes.Newobj, typeof(object).GetConstructor(Type.EmptyTypes));
            il.Emit(OpCodes.Stsfld, doNothing);
            il.Emit(OpCodes.Ret);
            binding.CreateType();
            return assembly;
        }

        /// <summary>
        /// Emits get_ plus the name, loading the field statically when isStatic and from the
        /// instance otherwise, and attaches it as the getter of a read-only property of the field's
        /// type.
        /// </summary>
        private static void Getter(TypeBuilder type, string name, FieldBuilder field, bool isStatic)
        {
            var attributes = MethodAttributes.Public | MethodAttributes.SpecialName | MethodAttributes.HideBySig | (isStatic ? MethodAttributes.Static : 0);
            var getter = type.DefineMethod("get_" + name, attributes, field.FieldType, Type.EmptyTypes);
            var il = getter.GetILGenerator();
            if (isStatic)
            {
                il.Emit(OpCodes.Ldsfld, field);
            }
            else
            {
                il.Emit(OpCodes.Ldarg_0);
                il.Emit(OpCodes.Ldfld, field);
            }
            il.Emit(OpCodes.Ret);
            type.DefineProperty(name, PropertyAttributes.None, field.FieldType, Type.EmptyTypes).SetGetMethod(getter);
        }
    }
}
