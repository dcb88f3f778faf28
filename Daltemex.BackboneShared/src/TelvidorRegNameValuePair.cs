/*
 * A mutable pair of name and value strings, the element type of ProxySettings.ProxyValues.
 */
namespace Daltemex.BackboneShared
{
  [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Globalization", "CA1303:Do not pass literals as localized parameters", MessageId = "System.Windows.Forms.MessageBox.Show(System.String)"), System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Maintainability", "CA1506:AvoidExcessiveClassCoupling", Justification = "Refactoring considered significant risk in context of deadlines."), System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Maintainability", "CA1502:AvoidExcessiveComplexity", Justification = "Refactoring considered significant risk in context of deadlines."), System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Maintainability", "CA1501:AvoidExcessiveInheritance", Justification = "Refactoring considered significant risk in context of deadlines."), System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "2", Justification = "Refactoring considered significant risk in context of deadlines.")]
  public class TelvidorRegNameValuePair
  {
    #region Methods
    /// <summary>
    /// Leaves Name and Value null. string.Compare orders null before any string, so
    /// ProxySettings.Find never matches a null-named pair against a non-null name.
    /// </summary>
    public TelvidorRegNameValuePair()
    {
    }

    public TelvidorRegNameValuePair(string name, string value)
    {
      Name = name;
      Value = value;
    }
    #endregion Methods

    #region Properties

    /// <summary>
    /// ProxySettings matches Name case-insensitively, but pairs added directly to the list can
    /// still hold names that differ only in case; Find then returns the first one.
    /// </summary>
    public string Name { get; set; }

    public string Value { get; set; }

    #endregion Properties
  }
}
