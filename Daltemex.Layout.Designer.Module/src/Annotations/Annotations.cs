// The code-analysis annotations the designer's files mark members with (namespace Annotations, as they import it);
// they carry no behaviour.
using System;

namespace Annotations
{
    /// <summary>Marks a member or parameter that must never be null.</summary>
    [AttributeUsage(AttributeTargets.Method | AttributeTargets.Property | AttributeTargets.Field | AttributeTargets.Parameter | AttributeTargets.Delegate)]
    public sealed class NotNullAttribute : Attribute { }

    /// <summary>Marks a member or parameter whose value may be null.</summary>
    [AttributeUsage(AttributeTargets.Method | AttributeTargets.Property | AttributeTargets.Field | AttributeTargets.Parameter | AttributeTargets.Delegate)]
    public sealed class CanBeNullAttribute : Attribute { }
}
