using System;
using System.Collections.Generic;
using System.Reflection;
using System.Reflection.Emit;
using Daltemex.Moxie.DSConfiguration.Utils;

/// <summary>
/// Test support, not a stand-in of the program: Mono has no PresentationCore or PresentationFramework, and the wizard's
/// view models keep their buttons' visibility in System.Windows.Visibility fields and its notifications name the
/// message-box enums. For the pages' business logic to load in a test, those assemblies are answered, when Mono asks
/// for them, with a dynamic assembly holding only these enums (same names and values); no window or dialog is in it.
/// Mono remembers a reference it could not resolve, so the test assembly itself names no WPF type: the notifications
/// the pages are handed are made here too.
/// </summary>
internal static class WpfTypes
{
    private static Assembly _Core;
    private static Assembly _Framework;
    private static Type _Notifications;

    public static void Register()
    {
        AppDomain.CurrentDomain.AssemblyResolve += (sender, e) =>
        {
            switch (new AssemblyName(e.Name).Name)
            {
                case "PresentationCore":
                    return _Core ?? (_Core = Build("PresentationCore", "System.Windows.Visibility", "Visible=0 Hidden=1 Collapsed=2"));
                case "PresentationFramework":
                    return _Framework ?? (_Framework = Build("PresentationFramework",
                        "System.Windows.MessageBoxResult", "None=0 OK=1 Cancel=2 Yes=6 No=7",
                        "System.Windows.MessageBoxButton", "OK=0 OKCancel=1 YesNoCancel=3 YesNo=4",
                        "System.Windows.MessageBoxImage", "None=0 Hand=16 Question=32 Exclamation=48 Asterisk=64"));
                default:
                    return null;
            }
        };
    }

    /// <summary>An assembly of enums: pairs of a type name and its "Name=value" literals.</summary>
    private static Assembly Build(string name, params string[] enums)
    {
        var assembly = AppDomain.CurrentDomain.DefineDynamicAssembly(new AssemblyName(name), AssemblyBuilderAccess.Run);
        var module = assembly.DefineDynamicModule(name);
        for (int i = 0; i < enums.Length; i += 2)
        {
            var type = module.DefineEnum(enums[i], TypeAttributes.Public, typeof(int));
            foreach (var literal in enums[i + 1].Split(' '))
            {
                var parts = literal.Split('=');
                type.DefineLiteral(parts[0], int.Parse(parts[1]));
            }
            type.CreateType();
        }
        return assembly;
    }

    /// <summary>
    /// The wizard's notifications as a test sees them: every message a page would show is added to the list; a message
    /// box is answered OK; an unhandled exception is thrown on, as the wizard's own notifications do.
    /// </summary>
    public static IUxNotifications Notifications(List<string> messages)
    {
        if (_Notifications == null)
        {
            var module = AppDomain.CurrentDomain.DefineDynamicAssembly(new AssemblyName("RecordingNotifications"), AssemblyBuilderAccess.Run)
                .DefineDynamicModule("RecordingNotifications");
            var type = module.DefineType("RecordingNotifications", TypeAttributes.Public | TypeAttributes.Sealed, typeof(object), new[] { typeof(IUxNotifications) });
            var field = type.DefineField("_Messages", typeof(List<string>), FieldAttributes.Private);
            var constructor = type.DefineConstructor(MethodAttributes.Public, CallingConventions.Standard, new[] { typeof(List<string>) }).GetILGenerator();
            constructor.Emit(OpCodes.Ldarg_0);
            constructor.Emit(OpCodes.Call, typeof(object).GetConstructor(Type.EmptyTypes));
            constructor.Emit(OpCodes.Ldarg_0);
            constructor.Emit(OpCodes.Ldarg_1);
            constructor.Emit(OpCodes.Stfld, field);
            constructor.Emit(OpCodes.Ret);
            foreach (var method in typeof(IUxNotifications).GetMethods())
            {
                var parameters = Array.ConvertAll(method.GetParameters(), p => p.ParameterType);
                var implementation = type.DefineMethod(method.Name, MethodAttributes.Public | MethodAttributes.Virtual | MethodAttributes.Final
                    | MethodAttributes.HideBySig | MethodAttributes.NewSlot, method.ReturnType, parameters);
                var il = implementation.GetILGenerator();
                if (method.Name == "NotifyUnHandledException")
                {
                    il.Emit(OpCodes.Ldarg_1);
                    il.Emit(OpCodes.Throw);
                }
                else
                {
                    if (parameters.Length > 0)
                    {
                        il.Emit(OpCodes.Ldarg_0);
                        il.Emit(OpCodes.Ldfld, field);
                        il.Emit(OpCodes.Ldarg_1);
                        il.Emit(OpCodes.Callvirt, typeof(List<string>).GetMethod("Add"));
                    }
                    if (method.ReturnType != typeof(void))
                    {
                        il.Emit(OpCodes.Ldc_I4_1);
                    }
                    il.Emit(OpCodes.Ret);
                }
                type.DefineMethodOverride(implementation, method);
            }
            _Notifications = type.CreateType();
        }
        return (IUxNotifications)Activator.CreateInstance(_Notifications, messages);
    }
}
