/*
 * One permission entry that pairs access attributes with a guid, an identity and an object type;
 * everything is settable and nothing is preset.
 */
using System;
using Daltemex.Common;

namespace Daltemex.BackboneShared
{
  public sealed class PermissionEntry
  {
    #region Properties
    public AccessAttributes Access { get; set; }
    public string Guid { get; set; }
    public Identity Identity { get; set; }
    public ObjectType Type { get; set; }
    #endregion Properties
  }
}
