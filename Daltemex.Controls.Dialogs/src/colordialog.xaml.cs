using System;
using System.Windows.Controls;
using System.Windows.Media;
using Daltemex.BackboneShared.Resources;

namespace Daltemex.Controls.Dialogs
{
    /// <summary>
    /// Provides a custom implementation of a color picker dialog window.
    /// </summary>
    public partial class ColorSelectDialog : System.Windows.Window, ISelectColorView
    {
        /// <summary>
        /// Set or get the View Model
        /// </summary>
        public ISelectColorViewModel Model
        {
            get 
            { 
                return DataContext as ISelectColorViewModel; 
            }
            set 
            { 
                DataContext = value; 
            }
        }


        /// <summary>
        /// Get or set the selected color.
        /// </summary>
        public Color Color
        {
            // Color, Colors and State go straight to the view model, which the constructor creates
            // before InitializeComponent.
            get { return Model.Color; }
            set { Model.Color = value; }
        }

        /// <summary>
        /// Get or set the color tags.
        /// </summary>
        public ColorCollection Colors
        {
            get { return Model.Colors; }
            set { Model.Colors = value; }
        }

        /// <summary>
        /// Set or get the state of the window
        /// </summary>
        public HSBState State
        {
            get { return Model.State; }
            set { Model.State = value; }
        }

        /// <summary>
        /// Construct an instance of this class
        /// </summary>
        public ColorSelectDialog()
        {
            Model = new SelectColorViewModel(this);
            InitializeComponent();
        }

        /// <summary>
        /// Handle the click events for the remove menu items.
        /// </summary>
        /// <param name="sender">The menu item that raised the selected event</param>
        /// <param name="e">The context in which the Click event occurred</param>
        private void removeItem_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            MenuItem menuItem = sender as MenuItem;
            // The clicked item's DataContext is the color tag to remove.
            if (Model.RemoveColorCommand.CanExecute(menuItem.DataContext))
                Model.RemoveColorCommand.Execute(menuItem.DataContext);
        }


        #region Event Handlers

        /// <summary>
        /// Accept button pressed.
        /// </summary>
        private void OKPressed(object sender, EventArgs e)
        {
            DialogResult = true;
        }

        /// <summary>
        /// Cancel button pressed.
        /// </summary>
        private void CancelPressed(object sender, EventArgs e)
        {
            DialogResult = false;
        }
        #endregion
    }
}
