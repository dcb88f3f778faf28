/*
 * Hosts a link-converter view model as a page, exposing its command bindings and data.
 */
using System;
using System.Windows.Controls;

namespace Daltemex.Presentation.Controls
{
    /// <summary>
    /// Interaction logic for LinkConverterPage.xaml
    /// </summary>
    public partial class LinkConverterPage : UserControl
    {
        public LinkConverterPage(ILinkConverterViewModel viewModel)
        {
            if (viewModel == null)
            {
                throw new ArgumentNullException(nameof(viewModel));
            }
            this.CommandBindings.AddRange(viewModel.GetCommandBindings());
            // Set before InitializeComponent so XAML bindings see the view model from the start.
            DataContext = viewModel;
            InitializeComponent();
        }
    }
}
