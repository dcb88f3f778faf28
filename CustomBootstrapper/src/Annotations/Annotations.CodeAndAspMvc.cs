using System;

namespace CustomBootstrapper.Annotations
{
  /// <summary>
  /// Indicates whether the marked element is localizable.
  /// To indicate that it is not localizable use [LocalizationRequiredAttribute(false)]
  /// </summary>
  [AttributeUsage(AttributeTargets.All, AllowMultiple = false)]
  public sealed class LocalizationRequiredAttribute : Attribute
  {
    /// <summary>
    /// Defaults to true, so a bare [LocalizationRequired] marks the element as localizable.
    /// </summary>
    public LocalizationRequiredAttribute() : this(true)
    {
    }

    public LocalizationRequiredAttribute(bool required)
    {
      Required = required;
    }

    public bool Required { get; private set; }
  }

  /// <summary>
  /// Indicates that values of the marked type should not be compared with the == and != operators.
  /// </summary>
  [AttributeUsage(AttributeTargets.Class | AttributeTargets.Struct | AttributeTargets.Interface)]
  public sealed class CannotApplyEqualityOperatorAttribute : Attribute
  {
  }

  /// <summary>
  /// When applied to an attribute class, requires the classes it marks to derive from the given base type.
  /// </summary>
  [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
  [BaseTypeRequired(typeof(Attribute))]
  public sealed class BaseTypeRequiredAttribute : Attribute
  {
    /// <summary>
    /// Applied to itself with typeof(Attribute), so any class it marks must itself be an attribute.
    /// </summary>
    public BaseTypeRequiredAttribute([NotNull] Type baseType)
    {
      BaseType = baseType;
    }

    [NotNull]
    public Type BaseType { get; private set; }
  }

  /// <summary>
  /// Indicates that the marked element is part of the public API and is used implicitly.
  /// </summary>
  [MeansImplicitUse]
  public sealed class PublicAPIAttribute : Attribute
  {
    /// <summary>
    /// Leaves Comment unset; only the string overload assigns it.
    /// </summary>
    public PublicAPIAttribute()
    {
    }

    public PublicAPIAttribute([NotNull] string comment)
    {
      Comment = comment;
    }

    [NotNull]
    public string Comment { get; private set; }
  }

  /// <summary>
  /// Indicates that the marked parameter is handled within the body of the called method.
  /// </summary>
  [AttributeUsage(AttributeTargets.Parameter)]
  public sealed class InstantHandleAttribute : Attribute
  {
  }

  /// <summary>
  /// When applied to target method, it indicates that the method is a pure function.
  /// </summary>
  [AttributeUsage(AttributeTargets.Method)]
  public sealed class PureAttribute : Attribute
  {
  }

  /// <summary>
  /// Indicates that the marked parameter holds a path, so it must contain a path of type string
  /// </summary>
  [AttributeUsage(AttributeTargets.Parameter)]
  public class PathReferenceAttribute : Attribute
  {
    /// <summary>
    /// Leaves BasePath unset; only the string overload assigns it.
    /// </summary>
    public PathReferenceAttribute()
    {
    }

    public PathReferenceAttribute([PathReference] string basePath)
    {
      BasePath = basePath;
    }

    /// <summary>
    /// Gets the optional "base" folder, related to whom specified path.
    /// </summary>
    [NotNull]
    public string BasePath { get; private set; }
  }

  /// <summary>
  /// Assembly-level and repeatable, so one instance can be declared per format string.
  /// </summary>
  [AttributeUsage(AttributeTargets.Assembly, AllowMultiple = true)]
  public sealed class AspMvcAreaMasterLocationFormatAttribute : Attribute
  {
    /// <summary>
    /// The format argument is accepted but not stored on the attribute.
    /// </summary>
    public AspMvcAreaMasterLocationFormatAttribute(string format)
    {
    }
  }

  [AttributeUsage(AttributeTargets.Assembly, AllowMultiple = true)]
  public sealed class AspMvcAreaPartialViewLocationFormatAttribute : Attribute
  {
    public AspMvcAreaPartialViewLocationFormatAttribute(string format)
    {
    }
  }

  [AttributeUsage(AttributeTargets.Assembly, AllowMultiple = true)]
  public sealed class AspMvcAreaViewLocationFormatAttribute : Attribute
  {
    public AspMvcAreaViewLocationFormatAttribute(string format)
    {
    }
  }

  [AttributeUsage(AttributeTargets.Assembly, AllowMultiple = true)]
  public sealed class AspMvcMasterLocationFormatAttribute : Attribute
  {
    public AspMvcMasterLocationFormatAttribute(string format)
    {
    }
  }

  [AttributeUsage(AttributeTargets.Assembly, AllowMultiple = true)]
  public sealed class AspMvcPartialViewLocationFormatAttribute : Attribute
  {
    public AspMvcPartialViewLocationFormatAttribute(string format)
    {
    }
  }

  [AttributeUsage(AttributeTargets.Assembly, AllowMultiple = true)]
  public sealed class AspMvcViewLocationFormatAttribute : Attribute
  {
    public AspMvcViewLocationFormatAttribute(string format)
    {
    }
  }

  /// <summary>
  /// Indicates that the marked parameter or method is an ASP.NET MVC action.
  /// </summary>
  [AttributeUsage(AttributeTargets.Method | AttributeTargets.Parameter)]
  public sealed class AspMvcActionAttribute : Attribute
  {
    public AspMvcActionAttribute()
    {
    }

    public AspMvcActionAttribute([NotNull] string anonymousProperty)
    {
      AnonymousProperty = anonymousProperty;
    }

    /// <summary>
    /// Gets the optional anonymous property to be used, if parameter is
    /// applied to controller method or class.
    /// </summary>
    [NotNull]
    public string AnonymousProperty { get; private set; }
  }

  /// <summary>
  /// Indicates that the marked parameter is an ASP.NET MVC area.
  /// </summary>
  [AttributeUsage(AttributeTargets.Parameter)]
  public sealed class AspMvcAreaAttribute : PathReferenceAttribute
  {
    /// <summary>
    /// Calls the parameterless PathReferenceAttribute constructor, so BasePath stays unset on this
    /// type.
    /// </summary>
    public AspMvcAreaAttribute()
    {
    }

    /// <summary>
    /// Sets only AnonymousProperty; BasePath from the base class is not assigned here.
    /// </summary>
    public AspMvcAreaAttribute([NotNull] string anonymousProperty)
    {
      AnonymousProperty = anonymousProperty;
    }

    /// <summary>
    /// Gets the optional anonymous property to be used, if parameter is
    /// applied to controller method or class.
    /// </summary>
    [NotNull]
    public string AnonymousProperty { get; private set; }
  }

  /// <summary>
  /// Indicates that the marked attribute is ASP.NET MVC controller.
  /// </summary>
  [AttributeUsage(AttributeTargets.Method | AttributeTargets.Parameter)]
  public sealed class AspMvcControllerAttribute : Attribute
  {
    public AspMvcControllerAttribute()
    {
    }

    public AspMvcControllerAttribute([NotNull] string anonymousProperty)
    {
      AnonymousProperty = anonymousProperty;
    }

    /// <summary>
    /// Gets the optional anonymous property to be used, if parameter is
    /// applied to controller method or class.
    /// </summary>
    [NotNull]
    public string AnonymousProperty { get; private set; }
  }

  /// <summary>
  /// Indicates that the marked attribute is a valid "master page"-holder.
  /// </summary>
  [AttributeUsage(AttributeTargets.Parameter)]
  public sealed class AspMvcMasterAttribute : Attribute
  {
  }

  /// <summary>
  /// Indicates that the marked attribute is a valid "model-holder".
  /// </summary>
  [AttributeUsage(AttributeTargets.Parameter)]
  public sealed class AspMvcModelTypeAttribute : Attribute
  {
  }

  /// <summary>
  /// Indicates that the marked attribute is a valid "partial view"-holder.
  /// </summary>
  [AttributeUsage(AttributeTargets.Method | AttributeTargets.Parameter)]
  public sealed class AspMvcPartialViewAttribute : PathReferenceAttribute
  {
  }

  /// <summary>
  /// Indicates that `no view found` errors are suppressed for target class or method.
  /// </summary>
  [AttributeUsage(AttributeTargets.Class | AttributeTargets.Method)]
  public sealed class AspMvcSupressViewErrorAttribute : Attribute
  {
  }

  /// <summary>
  /// Indicates that the marked attribute is valid custom "ASP.NET display template"-holder.
  /// </summary>
  [AttributeUsage(AttributeTargets.Parameter)]
  public sealed class AspMvcDisplayTemplateAttribute : Attribute
  {
  }

  /// <summary>
  /// Indicates that the marked attribute is valid custom "ASP.NET editor template"-holder.
  /// </summary>
  [AttributeUsage(AttributeTargets.Parameter)]
  public sealed class AspMvcEditorTemplateAttribute : Attribute
  {
  }

  /// <summary>
  /// Indicates that the marked attribute is valid custom "ASP.NET template"-holder.
  /// </summary>
  [AttributeUsage(AttributeTargets.Parameter)]
  public sealed class AspMvcTemplateAttribute : Attribute
  {
  }

  /// <summary>
  /// Indicates that the marked attribute is a valid "view"-holder.
  /// </summary>
  [AttributeUsage(AttributeTargets.Method | AttributeTargets.Parameter)]
  public sealed class AspMvcViewAttribute : PathReferenceAttribute
  {
  }

  /// <summary>
  /// Indicates that the marked attribute is a valid "action-to-view"-selector attribute.
  /// </summary>
  [AttributeUsage(AttributeTargets.Property | AttributeTargets.Parameter)]
  public sealed class AspMvcActionSelectorAttribute : Attribute
  {
  }

  /// <summary>
  /// Indicates that the marked parameter or method is a Razor section.
  /// </summary>
  [AttributeUsage(AttributeTargets.Method | AttributeTargets.Parameter, Inherited = true)]
  public sealed class RazorSectionAttribute : Attribute
  {
  }
}
