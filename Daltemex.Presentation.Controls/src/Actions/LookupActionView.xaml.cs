/*
 * Code-behind for a user control; the constructor only builds the content declared in its XAML.
 */
using System.Windows;
using System.Windows.Controls;

namespace Daltemex.Presentation.Controls.Actions
{
    public partial class LookupActionView : UserControl
    {
        #region Constructors
        public LookupActionView()
        {
            InitializeComponent();
        }

        #endregion Constructors
    }
}
