/*
 * A Thumb that adds an Orientation dependency property, which defaults to Vertical. Each time its
 * visual parent changes, it looks up and caches the nearest logical Popup ancestor.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace Daltemex.Presentation.Design.Controls
{
    /// <summary>
    /// Provides a movable thumb to manipulate certain popup presentations.
    /// </summary>
    public sealed class PopupGrip : Thumb
    {
        #region Constructors

        static PopupGrip()
        {
            // Registered once in the static constructor, before any instance exists, so Vertical
            // applies to every grip until a value is set.
            OrientationProperty = DependencyProperty.Register("Orientation", typeof(Orientation), typeof(PopupGrip), new UIPropertyMetadata(Orientation.Vertical));

        }


        #endregion

        #region Fields

        /// <summary>
        /// DependencyProperty for the Orientation property.
        /// </summary>
        public static readonly DependencyProperty OrientationProperty;

        #endregion

        #region Properties

        /// <summary>
        /// Gets or sets the orientation.
        /// </summary>
        public Orientation Orientation
        {
            get { return (Orientation)GetValue(OrientationProperty); }
            set { SetValue(OrientationProperty, value); }
        }

        private Popup ParentPopUp { get; set; }

        #endregion

        #region Methods
        protected override void OnVisualParentChanged(DependencyObject oldParent)
        {
            base.OnVisualParentChanged(oldParent);
            // The lookup starts from the logical Parent rather than from the visual parent, and it
            // is redone after every reparenting, so ParentPopUp always reflects the current
            // Parent.
            ParentPopUp = VisualUtils.FindLogicalAncestor<Popup>(Parent);
        }



        #endregion
    }
}
