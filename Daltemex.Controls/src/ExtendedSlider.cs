/*
 * Gives the slider a default style keyed on its own type instead of Slider's.
 */
using System.Windows;

using System.Windows.Controls;

namespace Daltemex.Controls
{
  public sealed class ExtendedSlider : Slider
  {

    static ExtendedSlider()
    {
      DefaultStyleKeyProperty.OverrideMetadata(typeof(ExtendedSlider), new FrameworkPropertyMetadata(typeof(ExtendedSlider)));
    }

  }
}
