/*
 * Holds proxy settings as an in-memory list of name/value pairs that TelvidorRegistry fills and
 * persists, with names matched case-insensitively. Load must run before FindValue or Edit because
 * ProxyValues starts null and Find indexes it directly; edits stay in memory until Save.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace Daltemex.BackboneShared
{
  [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Globalization", "CA1303:Do not pass literals as localized parameters", MessageId = "System.Windows.Forms.MessageBox.Show(System.String)"), System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Maintainability", "CA1506:AvoidExcessiveClassCoupling", Justification = "Refactoring considered significant risk in context of deadlines."), System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Maintainability", "CA1502:AvoidExcessiveComplexity", Justification = "Refactoring considered significant risk in context of deadlines."), System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Maintainability", "CA1501:AvoidExcessiveInheritance", Justification = "Refactoring considered significant risk in context of deadlines."), System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "2", Justification = "Refactoring considered significant risk in context of deadlines.")]
  public class ProxySettings
  {
    #region Methods
    /// <summary>
    /// Returns the Value of the first pair whose name matches, or string.Empty when none does, so
    /// callers cannot tell a missing name from an empty value.
    /// </summary>
    public static string FindValue(string name)
    {
      TelvidorRegNameValuePair telvidorRegNameValuePair = Find(name);
      if (telvidorRegNameValuePair != null)
      {
        return telvidorRegNameValuePair.Value;
      }

      return string.Empty;
    }

	/// <summary>
	/// Upserts: updates the first pair whose name matches case-insensitively or else appends a new
	/// pair, so names that differ only in case keep a single entry.
	/// </summary>
	[System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes", MessageId = "System.Windows.Forms.MessageBox.Show(System.String)"), System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes", MessageId = "System.Windows.Forms.MessageBox.Show(System.String)")]
    public static void Edit(string name, string value)
    {
      TelvidorRegNameValuePair telvidorRegNameValuePair = Find(name);
      if (telvidorRegNameValuePair == null)
      {
        telvidorRegNameValuePair = new TelvidorRegNameValuePair(name, value);
        ProxyValues.Add(telvidorRegNameValuePair);
      }
      else
      {
        telvidorRegNameValuePair.Value = value;
      }
    }

    /// <summary>
    /// Compares with string.Compare ignoring case under the current culture and returns the first
    /// match or null; it throws if ProxyValues is null.
    /// </summary>
    private static TelvidorRegNameValuePair Find(string name)
    {
      for (int i = 0; i < ProxyValues.Count; i++)
      {
        if (string.Compare(ProxyValues[i].Name, name, true) == 0)
        {
          return ProxyValues[i];
        }
      }

      return null;
    }

    /// <summary>
    /// Replaces the list with a new one, filled from the registry by TelvidorRegistry.
    /// </summary>
    public static void Load()
    {
      // A fresh list replaces any earlier one, so Edit changes that were never saved are
      // discarded.
      ProxyValues = new List<TelvidorRegNameValuePair>();
      TelvidorRegistry.LoadProxyValues(ProxyValues);
    }

    public static void Save()
    {
      // Calling Save before any Load passes an empty list to SaveProxyValues.
      if (ProxyValues == null)
      {
        ProxyValues = new List<TelvidorRegNameValuePair>();
      }
      TelvidorRegistry.SaveProxyValues(ProxyValues);
    }
    #endregion Methods

    #region Properties
    public static List<TelvidorRegNameValuePair> ProxyValues
    {
      get;
      set;
    }

    #endregion Properties
  }
}
