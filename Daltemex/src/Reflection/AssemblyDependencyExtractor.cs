/*
 * Exposes the base extractor's InternalGetAssemblies through a public method, passing the starting
 * path and the three inclusion flags through unchanged.
 */
namespace Daltemex.Reflection
{
    using System;
    using System.Reflection;

    public class AssemblyDependencyExtractor : AssemblyDependencyExtractorBase
    {
        public Assembly[] GetAssemblies(String startingAssemblyPath, Boolean includeStartingAssembly, Boolean includeFrameworkAssemblies, Boolean includeGacAssemblies)
        {
            return InternalGetAssemblies(startingAssemblyPath, includeStartingAssembly, includeFrameworkAssemblies,
                                         includeGacAssemblies);
        }
    }
}
