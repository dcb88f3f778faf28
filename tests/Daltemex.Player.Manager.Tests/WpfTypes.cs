using System;
using System.Globalization;
using System.Reflection;
using System.Reflection.Emit;

/// <summary>
/// Test support, not a stand-in of the program: Mono has no PresentationCore or PresentationFramework, and 067's
/// PlayerFolder, the player model the Player Manager is built on, keeps a value converter
/// (System.Windows.Data.IValueConverter) and a thumbnail (System.Windows.Media.Imaging.BitmapSource) in its fields, so
/// its type needs those two to load. When Mono asks for those assemblies they are answered with dynamic assemblies
/// holding only these types (same names; the converter's members); no window, control or image is in them. Mono
/// remembers a reference it could not resolve, so this is registered before a test first reaches PlayerFolder.
/// </summary>
internal static class WpfTypes
{
    private static Assembly _Core;
    private static Assembly _Framework;
    private static bool _Registered;

    public static void Register()
    {
        if (_Registered)
        {
            return;
        }
        _Registered = true;
        AppDomain.CurrentDomain.AssemblyResolve += (sender, e) =>
        {
            switch (new AssemblyName(e.Name).Name)
            {
                case "PresentationCore":
                    return _Core ?? (_Core = Build("PresentationCore", module =>
                        module.DefineType("System.Windows.Media.Imaging.BitmapSource", TypeAttributes.Public | TypeAttributes.Abstract).CreateType()));
                case "PresentationFramework":
                    return _Framework ?? (_Framework = Build("PresentationFramework", module =>
                    {
                        var type = module.DefineType("System.Windows.Data.IValueConverter", TypeAttributes.Public | TypeAttributes.Interface | TypeAttributes.Abstract);
                        foreach (var name in new[] { "Convert", "ConvertBack" })
                        {
                            type.DefineMethod(name, MethodAttributes.Public | MethodAttributes.Abstract | MethodAttributes.Virtual | MethodAttributes.HideBySig | MethodAttributes.NewSlot,
                                typeof(object), new[] { typeof(object), typeof(Type), typeof(object), typeof(CultureInfo) });
                        }
                        type.CreateType();
                    }));
                default:
                    return null;
            }
        };
    }

    private static Assembly Build(string name, Action<ModuleBuilder> defineTypes)
    {
        var assembly = AppDomain.CurrentDomain.DefineDynamicAssembly(new AssemblyName(name), AssemblyBuilderAccess.Run);
        defineTypes(assembly.DefineDynamicModule(name));
        return assembly;
    }
}
