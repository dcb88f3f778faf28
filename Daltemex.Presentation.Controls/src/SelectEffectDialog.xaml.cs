/*
 * Dialog that lists a fixed set of preconfigured shader and WPF effects and reports the user's
 * pick through SelectedEffect and DialogResult. While the constructor fills the list, a flag stops
 * ExistingEffect changes from moving the selection. After that, an existing effect preselects the
 * listed item of the same type. The list selection is two-way bound to SelectedEffect, and OK is
 * enabled only while something is selected. OK or a double click closes the dialog with
 * DialogResult true.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Effects;

using Daltemex.Presentation.Effects;
using ShaderEffectLibrary;

namespace Daltemex.Presentation.Controls

{
  /// <summary>
  /// Custom dialog that select effect from shader library
  /// </summary>
  public partial class SelectEffectDialog
  {       
    /// <summary>
    /// Attached string property with an empty default, read and written through GetName and
    /// SetName.
    /// </summary>
    public static readonly DependencyProperty NameProperty =
        DependencyProperty.RegisterAttached("Name", typeof(string), typeof(SelectEffectDialog), new UIPropertyMetadata(string.Empty));


    /// <summary>
    /// True only while the constructor builds the list, so OnEffectChanged does nothing during that
    /// time.
    /// </summary>
    bool _BuildingList = false;
    Effect _ExistingEffect = null;
    /// <summary>
    /// Turns each listed effect into its display text for the item template.
    /// </summary>
    EffectConverter _Converter = new EffectConverter();

    /// <summary>Returns whether an effect was confirmed by the OK button or by double clicking it</summary>
    public bool DialogResult { get; private set; }


    public Effect ExistingEffect
    {
      get { return _ExistingEffect; }
      set
      {
        _ExistingEffect = value;
        // Setting this moves the list selection to the item of the same effect type, or clears it
        // when set to null.
        OnEffectChanged();
      }
    }

    public Effect SelectedEffect { get; set; }


    public SelectEffectDialog(Window owner)
    {
      InitializeComponent();

      Owner = owner;

      _BuildingList = true;
      BuildEffectListContent();
      _BuildingList = false;
    }

    /// <summary>
    /// Get the Name to use for elements created from the specified type
    /// </summary>
    public static string GetName(DependencyObject d)
    {
      return d.GetValue(SelectEffectDialog.NameProperty) as string;
    }

    /// <summary>
    /// Set the Name to use for elements created from the specified type
    /// </summary>
    public static void SetName(DependencyObject d, string name)
    {
      d.SetValue(SelectEffectDialog.NameProperty, name);
    }

    void BuildEffectListContent()
    {
      // Reset so that a dialog closed without OK or a double click reports false.
      DialogResult = false;

      // ToArray fixes one set of instances, so selection always compares the same objects rather
      // than fresh ones from a new pass of the iterator.
      _effectListView.ItemsSource = GetEffectList().ToArray();

      DataTemplate template = new DataTemplate { DataType = typeof(Effect) };
      var text = new FrameworkElementFactory(typeof(TextBlock));
      text.SetValue(FrameworkElement.MarginProperty, new Thickness(2));
      // A Binding with no path passes the whole Effect item to the converter.
      text.SetBinding(TextBlock.TextProperty, 
                      new Binding { Converter = _Converter });

      template.VisualTree = text;
      _effectListView.ItemTemplate = template;

      // Hook the selectionchanged event to enable/disable OK button
      _effectListView.SelectionChanged += new SelectionChangedEventHandler(listBox_SelectionChanged);
      // Loaded focuses the list and reapplies any ExistingEffect selection.
      _effectListView.Loaded += new RoutedEventHandler(listBox_Loaded);

      // Keep the list selection in sync with SelectedEffect
      BindingOperations.SetBinding(_effectListView,
          ListBox.SelectedItemProperty,
          new Binding { Source = this,
                        Path = new PropertyPath("SelectedEffect"),
                        Mode = BindingMode.TwoWay });
    }

    //-----------------------
    void Cancel_Click(object sender, RoutedEventArgs e)
    {
      Close();
    }

    /// <summary>
    /// Returns the given effect unchanged; the name is ignored.
    /// </summary>
    private Effect CreateEffect(string name, Effect effect)
    {
      return effect;
    }

    void EffectsView_MouseDoubleClick(object sender, MouseButtonEventArgs e)
    {
      // Extra check to make sure the double click was over an actual item
      if (SelectedEffect != null)
      {
        EffectWasSelected();
      }
    }

    void EffectWasSelected()
    {
      DialogResult = true;

      Close();
    }

    /// <summary>
    /// Each pass creates new effect instances with preset parameters, and the order here is the
    /// order shown in the list.
    /// </summary>
    private IEnumerable<Effect> GetEffectList()
    {
      yield return new BandedSwirlEffect()
      {
        SwirlStrength = 0.5,
        Center = new Point(0.5,0.5),
        DistanceThreshold = 0.2
      };
      yield return new BloomEffect()
      {
        BloomIntensity = 2,
        BaseIntensity = 0.5,
        BloomSaturation = 2.5,
        BaseSaturation = 1
      };
      yield return new BlurEffect()
      {
        Radius = 5,
      };
      yield return new MonochromeEffect()
      {
        FilterColor = Colors.Purple
      };
      yield return new ColorToneEffect()
      {
        Desaturation = 0.5,
        Toned = 1,
        LightColor = Color.FromScRgb(1.0F, 1F, 0.9F, 0.5F),
        DarkColor = Color.FromScRgb(1.0F, .2F, 0.05F, 0F)
      };
      yield return new DropShadowEffect()
      {
        Color = Colors.Black,
        Opacity = 0.3,
        ShadowDepth = 10
      };
      yield return new EmbossedEffect()
      {
        Width = 0.0001,
        Amount = 15
      };
      yield return new SmoothMagnifyEffect()
      {
        InnerRadius = 0.2,
        OuterRadius = 0.7,
        Magnification = 5,
        Center = new Point(0.5, 0.5)
      };
      yield return new InvertColorEffect();
      yield return new PixelateEffect()
      {
        HorizontalPixelCounts = 50,
        VerticalPixelCounts = 50
      };
      yield return new RippleEffect()
      {
        Amplitude = 0.1,
        Frequency = 50,
        Center = new Point(0.5, 0.5)
      };
      yield return new SharpenEffect()
      {
        Amount = 40,
        Width = 0.0001
      };
      yield return new SwirlEffect()
      {
        SwirlStrength = 5,
        AngleFrequency = new Vector(1, 1),
        Center = new Point(0.5, 0.5)
      };
      yield return new TransparentEffect()
      {
        Threshold = 0.2
      };
      yield return new ZoomBlurEffect()
      {
        BlurAmount = 1,
        Center = new Point(0.5, 0.5)
      };
    }

    void listBox_Loaded(object sender, RoutedEventArgs e)
    {
      ListBox lb = sender as ListBox;
      if (lb != null)
      {
        Keyboard.Focus(lb);
      }

      if (_ExistingEffect != null)
      {
        OnEffectChanged();
      }
    }

    void listBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
    {
      // OK stays disabled while nothing is selected, so the OK path cannot close the dialog with a
      // null SelectedEffect.
      _okBtn.IsEnabled = !((sender as ListBox).SelectedItem == null);
    }

    void OnEffectChanged()
    {
      if (_BuildingList)
        return;

      ListBox lb = _effectListView;

      if (lb != null && lb.ItemsSource != null)
      {
        // Select the existing effect in the listview
        // Not the most efficient way to move the selection but it works...
        if (_ExistingEffect != null)
        {
          // Matches by runtime type only. The preset instance of that type is selected rather than
          // ExistingEffect itself, and the two-way binding then sets SelectedEffect to that
          // preset.
          foreach (var item in lb.ItemsSource)
          {
            var effect = item as Effect;

            if (effect != null && effect.GetType() == _ExistingEffect.GetType())
            {
              lb.SelectedItem = effect;
              break;
            }
          }
        }
        else
        {
          // Clearing the selection also clears SelectedEffect through the binding and disables OK.
          lb.SelectedItem = null;
        }
      }
    }

    void _okBtn_Click(object sender, RoutedEventArgs e)
    {
      EffectWasSelected();
    }
  }
}
