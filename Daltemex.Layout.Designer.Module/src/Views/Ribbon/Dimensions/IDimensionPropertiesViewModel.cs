/*
 * Model for the dimension panel: it exposes top, left, width and height as property wrappers and
 * offers three commands that switch a property between static, animated and data-bound types.
 */
namespace Daltemex.Presentation.Design.Views.Ribbon.Dimensions
{
    using Daltemex.Presentation.Controls;
    using System.Windows.Input;

    public interface IDimensionPropertiesViewModel
    {
        IDimensionPropertiesView View { get; }

        PropertyWrapper TopProperty { get; }

        PropertyWrapper LeftProperty { get; }

        PropertyWrapper WidthProperty { get; }

        PropertyWrapper HeightProperty { get; }

        ICommand ChangePropertyTypeStatic { get; }

        ICommand ChangePropertyTypeAnimated { get; }

        ICommand ChangePropertyTypeDataBound { get; }
    }
}
