/*
 * Edits one permission flag of an AccessAtributesContainer as an item in a property editor. The
 * constructor picks the display name and editor template from the PermissionType, then subscribes
 * to the container's PropertyChanged. GetSourceValue reads the flag, and CommitSourceValue writes
 * a parsed nullable bool back to it. OnValueChanged keeps related flags consistent. For example,
 * clearing Read clears Write, Delete and ChangeMetadata, and setting Write sets Read. The
 * PropertyChanged handler then copies changed flags into the Value of the item whose type matches,
 * so sibling items on the same container show cascaded changes.
 */
using System;
using Daltemex.Controls;
using Infralution.Localization.Wpf;
using System.Windows;
using System.ComponentModel;

namespace Daltemex.Permission.Manager
{
  internal class PermissionPropertyItem : EditPropertyItem
  {
    /// <summary>
    /// Set by the constructor and not read anywhere in this class.
    /// </summary>
    public bool IsReadOnly { get; set; }
    /// <summary>
    /// A relative pack URI pointing to the resource dictionary in the Module assembly that holds
    /// the editor templates.
    /// </summary>
    const string ResourceLocation = @"/Daltemex.Permission.Manager.Module;Component/PermissionDialogsResources.xaml";
    /// <summary>
    /// Loaded on first access and reused after that by every instance, because the field is static.
    /// </summary>
    public static ResourceDictionary Resources
    {
      get
      {
        if ( _Resources == null )
        {
          _Resources =
              Application.LoadComponent(
                  new Uri( ResourceLocation, UriKind.Relative ) ) as ResourceDictionary;
        }
        return _Resources;
      }
    }
    private static ResourceDictionary _Resources;

    /// <summary>
    /// The container whose flag this item edits; items for other permission types can share the
    /// same container.
    /// </summary>
    AccessAtributesContainer _PermissionObject;

    public PermissionType PermissionType { get; private set; }
    
    /// <summary>
    /// The shorter constructors pass an empty name, which means the name derived from the enum is
    /// kept.
    /// </summary>
    public PermissionPropertyItem( AccessAtributesContainer perm, PermissionType permType )
      :this( perm, permType, false, string.Empty )
    {
    }

    public PermissionPropertyItem( AccessAtributesContainer perm, PermissionType permType, string overriddenPropertyName )
      : this( perm, permType, false, overriddenPropertyName )
    {
    }

    public PermissionPropertyItem( AccessAtributesContainer perm, PermissionType permType, bool isReadOnly, string overriddenPropertyName )
    {
      _PermissionObject = perm;
      PermissionType = permType;
      IsReadOnly = isReadOnly;
      // The default editor; only ApplyToAllDescendants replaces it below.
      Editor = Resources["PermissionEditor"] as DataTemplate;
      switch ( PermissionType )
      {
        case PermissionType.Read:
          Name = PermissionCommon.GetStringFromEnum<PermissionType>( PermissionType.Read );
          break;
        case PermissionType.Write:
          Name = PermissionCommon.GetStringFromEnum<PermissionType>( PermissionType.Write );
          break;
        case PermissionType.Delete:
          Name = PermissionCommon.GetStringFromEnum<PermissionType>( PermissionType.Delete );
          break;
        case PermissionType.ChangeMetadata:
          Name = PermissionCommon.GetStringFromEnum<PermissionType>( PermissionType.ChangeMetadata );
          break;
        case PermissionType.PlayerAccess:
          Name = PermissionCommon.GetStringFromEnum<PermissionType>( PermissionType.PlayerAccess );
          break;
        case PermissionType.AppAccess:
          Name = PermissionCommon.GetStringFromEnum<PermissionType>( PermissionType.AppAccess );
          break;
        case PermissionType.ViewPermissions:
          Name = PermissionCommon.GetStringFromEnum<PermissionType>( PermissionType.ViewPermissions );
          break;
        case PermissionType.ChangePermissions:
          Name = PermissionCommon.GetStringFromEnum<PermissionType>( PermissionType.ChangePermissions );
          break;
        // Gets an empty name and its own template; GetSourceValue always returns false for it, and
        // CommitSourceValue writes nothing.
        case PermissionType.ApplyToAllDescendants:
          Name = string.Empty;
          Editor = Resources["ApplyToAllEditor"] as DataTemplate;
          break;
      }

      // A null or empty override is ignored, so the name derived from the enum stays.
      if ( !string.IsNullOrEmpty( overriddenPropertyName ) )
      {
        Name = overriddenPropertyName;
      }

      // Called after Name, Editor, PermissionType and _PermissionObject are set; the
      // PropertyChanged subscription is added only after it.
      base.Initialize();
      _PermissionObject.PropertyChanged += new PropertyChangedEventHandler( _PermissionObject_PropertyChanged );
    }

    /// <summary>
    /// If TryParseNullable fails, the flag is left unchanged. A successful parse to null stores
    /// null, which is the indeterminate state. Types not listed are ignored.
    /// </summary>
    protected override void CommitSourceValue( object value )
    {
      bool? boolValue = null;

      switch ( PermissionType )
      {
        case PermissionType.Read:
          if ( AccessAtributesContainer.TryParseNullable( value, ref boolValue ) )
            _PermissionObject.Read = boolValue;
          break;
        case PermissionType.Write:
          if ( AccessAtributesContainer.TryParseNullable( value, ref boolValue ) )
            _PermissionObject.Write = boolValue;
          break;
        case PermissionType.Delete:
          if ( AccessAtributesContainer.TryParseNullable( value, ref boolValue ) )
            _PermissionObject.Delete = boolValue;
          break;
        case PermissionType.ChangeMetadata:
          if ( AccessAtributesContainer.TryParseNullable( value, ref boolValue ) )
            _PermissionObject.ChangeMetadata = boolValue;
          break;
        case PermissionType.ViewPermissions:
          if ( AccessAtributesContainer.TryParseNullable( value, ref boolValue ) )
            _PermissionObject.ViewPermission = boolValue;
          break;
        case PermissionType.ChangePermissions:
          if ( AccessAtributesContainer.TryParseNullable( value, ref boolValue ) )
            _PermissionObject.ChangePermission = boolValue;
          break;
        case PermissionType.PlayerAccess:
          if ( AccessAtributesContainer.TryParseNullable( value, ref boolValue ) )
            _PermissionObject.PlayerAccess = boolValue;
          break;
        case PermissionType.AppAccess:
          if( AccessAtributesContainer.TryParseNullable( value, ref boolValue ) )
            _PermissionObject.AppAccess = boolValue;
          break;
        default:
          break;
      }
    }

    /// <summary>
    /// Returns the container's nullable flag as-is. Returns null when there is no container or for
    /// an unlisted type.
    /// </summary>
    protected override object GetSourceValue()
    {
      if ( _PermissionObject == null )
        return null;

      switch ( PermissionType )
      {
        case PermissionType.Read:
          return _PermissionObject.Read;
        case PermissionType.Write:
          return _PermissionObject.Write;
        case PermissionType.Delete:
          return _PermissionObject.Delete;
        case PermissionType.ChangeMetadata:
          return _PermissionObject.ChangeMetadata;
        case PermissionType.PlayerAccess:
          return _PermissionObject.PlayerAccess;
        case PermissionType.AppAccess:
          return _PermissionObject.AppAccess;
        case PermissionType.ViewPermissions:
          return _PermissionObject.ViewPermission;
        case PermissionType.ChangePermissions:
          return _PermissionObject.ChangePermission;
        case PermissionType.ApplyToAllDescendants:
          return false;
        default:
          break;
      }
      return null;
    }

    protected override void OnPropertyChanged( DependencyPropertyChangedEventArgs e )
    {
      base.OnPropertyChanged( e );
    }

    /// <summary>
    /// Runs the base handling first, then cascades only for a definite true or false; null triggers
    /// no cascade. For example, a Read item changing to false sets Write, Delete and ChangeMetadata
    /// to false on the container. That raises PropertyChanged, and the handler below updates those
    /// items' Values.
    /// </summary>
    protected override void OnValueChanged( object newValue )
    {
      base.OnValueChanged( newValue );
      bool? boolValue = null;
      if ( AccessAtributesContainer.TryParseNullable( newValue, ref boolValue ) )
      {
        if ( PermissionType == PermissionType.Read && boolValue.HasValue && boolValue == false )
        {
          _PermissionObject.Write = false;
          _PermissionObject.Delete = false;
          _PermissionObject.ChangeMetadata = false;
        }
        if ( ( PermissionType == PermissionType.Write 
          || PermissionType == PermissionType.Delete 
          || PermissionType == PermissionType.ChangeMetadata )
          && boolValue.HasValue && boolValue == true )
        {
          _PermissionObject.Read = true;
        }
        if ( PermissionType == PermissionType.ChangePermissions && boolValue.HasValue && boolValue == true )
        {
          _PermissionObject.ViewPermission = true;
        }
        if ( PermissionType == PermissionType.ViewPermissions && boolValue.HasValue && boolValue == false )
        {
          _PermissionObject.ChangePermission = false;
        }
      }
    }

    /// <summary>
    /// Only these six property names are mapped, and the strings must match the container's
    /// property names exactly. PlayerAccess and AppAccess changes made elsewhere do not update
    /// their items here.
    /// </summary>
    private void _PermissionObject_PropertyChanged( object sender, PropertyChangedEventArgs e )
    {
      var perm = sender as AccessAtributesContainer;
      switch ( e.PropertyName )
      {
        case "Read":
          if ( PermissionType == PermissionType.Read )
            this.Value = perm.Read;
          break;
        case "Write":
          if ( PermissionType == PermissionType.Write )
            this.Value = perm.Write;
          break;
        case "Delete":
          if ( PermissionType == PermissionType.Delete )
            this.Value = perm.Delete;
          break;
        case "ChangeMetadata":
          if ( PermissionType == PermissionType.ChangeMetadata )
            this.Value = perm.ChangeMetadata;
          break;
        case "ChangePermission":
          if ( PermissionType == PermissionType.ChangePermissions )
            this.Value = perm.ChangePermission;
          break;
        case "ViewPermission":
          if ( PermissionType == PermissionType.ViewPermissions )
            this.Value = perm.ViewPermission;
          break;
        default:
          break;

      }
    }
  }
}
