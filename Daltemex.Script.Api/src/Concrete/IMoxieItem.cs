/*
 * Declares a single value-holding item: identity, its owning application, named metadata fields
 * and properties, and a Value that is replaced through UpdateItemValue and observed through a
 * value-change callback.
 */
using System;

namespace Daltemex.Script.Api.Concrete
{
  public interface IMoxieItem
  {
    Guid Guid { get; }
    bool IsDeleted { get; }
    string Locator { get; }
    string Name { get; }
    /// <summary>
    /// Typed as the concrete MoxieApplication class, not IMoxieApplication.
    /// </summary>
    MoxieApplication ParentApplication { get; }
    object Value { get; }
    void AddMetadataFieldValue(string fieldName, object value);
    bool ExistsMetadataField(string fieldName);
    bool ExistsProperty(string propertyName);
    string[] GetMetadataFieldNames();
    object GetMetadataFieldValue(string fieldName);
    object GetProperty(string propertyName);
    void RemoveMetadataFieldValue(string fieldName);
    void SetMetadataFieldValue(string fieldName, object value);
    void SetOnMetadataChangedHandler(Action<object, string[], string[], string[]> handler);
    void SetOnValueChangeHandler(Action<object, EventArgs> handler);
    void UpdateItemValue(object value);
  }
}
