using System;
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using System.Windows.Data;
using System.Windows.Media;
using QuaneniaSoftware.Windows.Controls.Editors.Primitives;
using QuaneniaSoftware.Windows.Controls.Editors.Parts.Primitives;

namespace QuaneniaSoftware.Windows.Controls.Editors.Parts {

  /// <summary>
  /// Represents a collection of parts for editing a <see cref="Brush"/> value.
  /// </summary>
  [System.ComponentModel.DesignTimeVisible(false)]
  public class BrushPartGroup : TypeSpecificPartGroupBase<Brush> {

    /// <summary>
    /// Identifies the <see cref="IsAlphaComponentEditable"/> dependency property.
    /// </summary>
    public static readonly DependencyProperty IsAlphaComponentEditableProperty;
    /// <summary>
    /// Identifies the <see cref="IsAlphaComponentVisible"/> dependency property.
    /// </summary>
    public static readonly DependencyProperty IsAlphaComponentVisibleProperty;

    /// <summary>
    /// Performs static initialization for the <see cref="BrushPartGroup"/> class.
    /// </summary>
    [SuppressMessage(
      "Microsoft.Performance", 
      "CA1810:InitializeReferenceTypeStaticFieldsInline")]
    static BrushPartGroup() {
      IsAlphaComponentEditableProperty = BrushPart.IsAlphaComponentEditableProperty.AddOwner(typeof(BrushPartGroup));
      IsAlphaComponentVisibleProperty = BrushPart.IsAlphaComponentVisibleProperty.AddOwner(typeof(BrushPartGroup));
      DefaultStyleKeyProperty.OverrideMetadata(typeof(BrushPartGroup), new FrameworkPropertyMetadata(typeof(BrushPartGroup)));
    }

    /// <summary>
    /// Converts from a string.
    /// </summary>
    /// <param name="text">The text to convert.</param>
    /// <returns>
    /// The converted value.
    /// </returns>
    protected internal override Brush ConvertFromString(string text) {
      try {
        IStringValueConverter<Brush> converter = StringValueConverter;

        if ((converter != null) && converter.CanConvertFromString(text))
          return converter.ConvertFromString(text);
        else  {
          Color color;
          BrushHelper.InitColorHelperFromValue(this.EffectiveValue, out color);
          Color? newColor;
          if (this.IsAlphaComponentEditable)
            newColor = ColorHelper.SetColor(ColorEditableParts.ColorWithAlphaLocked, color, ColorHelper.ConvertFromString(text, new string[0]));
          else
            newColor = ColorHelper.SetColor(ColorEditableParts.ColorWithoutAlphaLocked, color, ColorHelper.ConvertFromString(text, new string[0]));
          if (newColor.HasValue)
            return BrushHelper.BrushFromColor(newColor.Value);
        }
      }
      catch (Exception ex) {
        if (ExceptionHelper.ShouldRethrow(ex))
          throw;
      }
      return null;
    }

    /// <summary>
    /// Converts to a string.
    /// </summary>
    /// <param name="value">The value to convert.</param>
    /// <returns>The converted text.</returns>
    protected internal override string ConvertToString(Brush value) {
      try {
        IStringValueConverter<Brush> converter = StringValueConverter;

        if ((converter != null) && converter.CanConvertToString(value))
          return converter.ConvertToString(value);
        else
          return BrushHelper.TextFromBrush(value, IsAlphaComponentVisible);
      }
      catch (Exception ex) {
        if (ExceptionHelper.ShouldRethrow(ex))
          throw;
      }
      return null;
    }

    /// <summary>
    /// Gets or sets a value indicating whether the alpha component is editable.
    /// </summary>
    /// <value>
    ///   <see langword="true"/> if the alpha component is editable; otherwise, <see langword="false"/>.
    /// </value>
    public bool IsAlphaComponentEditable {
      get { return (bool)GetValue(IsAlphaComponentEditableProperty); }
      set { SetValue(IsAlphaComponentEditableProperty, value); }
    }

    /// <summary>
    /// Gets or sets a value indicating whether the alpha component is visible.
    /// </summary>
    /// <value><see langword="true"/> if the alpha component is visible; otherwise, <see langword="false"/>.</value>
    public bool IsAlphaComponentVisible {
      get { return (bool)GetValue(IsAlphaComponentVisibleProperty); }
      set { SetValue(IsAlphaComponentVisibleProperty, value); }
    }

    /// <summary>
    /// Generates the default items for the part.
    /// </summary>
    /// <param name="defaultItems">
    /// The <see cref="SlottedItemCollection"/> containing the default items.
    /// </param>
    protected override void GenerateDefaultItems(SlottedItemCollection defaultItems) {
      base.GenerateDefaultItems(defaultItems);

      BrushPart brushPart = new BrushPart();
      SyncBinding.CreateBinding(
        this, BrushPartGroup.InitialValueProperty,
        brushPart, BrushPart.InitialValueProperty,
        UpdateSourceTrigger.PropertyChanged);
      SyncBinding.CreateBinding(
        this, BrushPartGroup.ValueProperty,
        brushPart, BrushPart.ValueProperty,
        UpdateSourceTrigger.PropertyChanged);
      defaultItems.Add(brushPart);
    }
  }
}
