namespace Daltemex.SyncManager
{
  using System;
  using System.Collections;

  public static class EnumUtil
  {
    public static IEnumerable GetEnumValues(Type t)
    {
      // use reflection to get & cast the values
      Array enumValues = Enum.GetValues(t);
      // The result is the enum's values in declaration order; a non-enum type throws.
      return enumValues;
    }
  }
}
