/*
 * Lets the user resize the Popup that contains this control by dragging it with the left mouse
 * button. When the control's parent changes it looks up the nearest enclosing Popup through the
 * chain of logical parents; a press captures the mouse and records the start position in screen
 * coordinates and the popup's size, each move applies the offset to Width or Height, and release,
 * lost capture or a move without the button ends the drag.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Controls.Primitives;

namespace Daltemex.Controls
{
    public sealed class PopupResizeGrip : Control
    {
        #region Private Property Accessors

        /// <summary>
        /// True from a press that captured the mouse until that drag ends.
        /// </summary>
        private bool mIsDragging;

        private Point mOriginalPoint;

        private Point mOriginalScreenPosition;

        private Size mOriginalPopupSize;

        private Popup mPopup;

        #endregion Private Property Accessors

        #region Public Property Accessors

        /// <summary>
        /// Horizontal resizes Width; any other value resizes Height.
        /// </summary>
        public Orientation Orientation
        {
            get;
            set;

        }

        #endregion Public Property Accessors

        #region Public Functions

        protected override void OnVisualParentChanged(DependencyObject oldParent)
        {
            mPopup = FindPopUp(this.Parent);
            base.OnVisualParentChanged(oldParent);
       }

       /// <summary>
       /// Climbs FrameworkElement.Parent until a Popup is found, returning null once a parent is
       /// null or not a FrameworkElement.
       /// </summary>
       private static Popup FindPopUp(DependencyObject parent)
        {
            Popup p = parent as Popup;

            if (p != null)
                return p;

            FrameworkElement fe = parent as FrameworkElement;

            return fe != null ? FindPopUp(fe.Parent) : null;
        }

        protected override void OnMouseLeftButtonDown(MouseButtonEventArgs e)
        {
            // Without an enclosing Popup the grip does nothing.
            if (!mIsDragging && mPopup != null)
            {
                this.Focus();
                this.CaptureMouse();

                mIsDragging = true;
                mOriginalPoint = e.GetPosition(this);
                // Screen coordinates are kept so the offset is measured against a fixed point even
                // while the resized popup moves the grip.
                mOriginalScreenPosition = this.PointToScreen(mOriginalPoint);
                mOriginalPopupSize = new Size(mPopup.Width, mPopup.Height);
            }

            base.OnMouseLeftButtonDown(e);
        }

        protected override void OnMouseLeftButtonUp(MouseButtonEventArgs e)
        {
            if (this.IsMouseCaptured)
            {
                if (mIsDragging)
                {
                    mIsDragging = false;
                    this.ReleaseMouseCapture();
                }
            }
            base.OnMouseLeftButtonUp(e);
        }

        protected override void OnLostMouseCapture(MouseEventArgs e)
        {
            if (mIsDragging)
            {
                mIsDragging = false;
            }
            base.OnLostMouseCapture(e);
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            if (mIsDragging)
            {

                if (e.MouseDevice.LeftButton == MouseButtonState.Pressed)
                {
                    Point caPoint = e.MouseDevice.GetPosition(this);
                
                    // Start minus current, so moving up or left enlarges the popup: a pointer 30
                    // screen units left of the press gives distance.X 30 and a width 30 larger
                    // than at the press.
                    Vector distance = mOriginalScreenPosition - this.PointToScreen(caPoint);
                    if (this.Orientation == Orientation.Horizontal)
                    {
                        mPopup.Width = mOriginalPopupSize.Width + distance.X;
                    }
                    else
                    {
                        mPopup.Height = mOriginalPopupSize.Height + distance.Y;
                    }

                    e.Handled = true;
                }
                else
                {
                    // A move with the left button no longer pressed ends the drag and releases
                    // capture.
                    mIsDragging = false;
                    this.ReleaseMouseCapture();
                }
            }
            base.OnMouseMove(e);
        }

        #endregion Public Functions
    }
}
