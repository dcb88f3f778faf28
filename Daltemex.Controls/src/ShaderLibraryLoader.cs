using System;

namespace Daltemex.Moxie.ShaderEffects
{
    /// <summary>
    /// Finds the compiled pixel shaders (HSBEffects/*.ps) that are built into this assembly as resources.
    /// </summary>
    public static class ShaderLibraryLoader
    {
        /// <summary>
        /// The pack URI of a file built into this assembly, from its path in the assembly (e.g. "HSBEffects/HueEffect.ps").
        /// </summary>
        public static Uri MakePackUri(string relativeFile)
        {
            var assemblyShortName = typeof(ShaderLibraryLoader).Assembly.GetName().Name;
            return new Uri("pack://application:,,,/" + assemblyShortName + ";component/" + relativeFile, UriKind.Absolute);
        }
    }
}
