/*
 * Positions a ComboBox popup and prepares the key frame of its clip animation.
 * CalculateClipAnimation first measures the room available, either the main window's content size
 * or the screen area right and below the window, and falls back to the full primary screen if that
 * fails. It then calls CalculatePopupOrigin, which picks the fly-out direction, may shrink the
 * popup height, and stores the result in vfo. CalculateClipOverflow supplies the extra width and
 * height of the chrome around the items; the clip animation uses it to size the clip rectangle and
 * offset the items border.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using ComponentArt.Win.UI.Utils;
using System.Windows.Media.Animation;

namespace ComponentArt.Win.UI.Input
{
    /// <summary>The layout of a ComboBox popup during animations.</summary>
    internal class ComboBoxLayout
    {
        /// <summary>
        /// Position of the ComboBox relative to the root visual; when the transform throws, the
        /// value from the previous call is kept.
        /// </summary>
        internal Point coordinates;
        internal Point origin;
        /// <summary>
        /// Written by CalculatePopupOrigin and read by CalculateClipAnimation right after, so the
        /// origin must be calculated before the offsets are chosen.
        /// </summary>
        internal VerticalFlyOut vfo;
        /// <summary>
        /// Set only while it is still 0, so the first height computed sticks for later calls.
        /// </summary>
        internal double availablePopupHeight;

        internal enum Direction { Expand, Collapse };
        internal enum VerticalFlyOut { Up, Down };

        /// <summary>Default constructor</summary>
        internal ComboBoxLayout()
        {
            this.coordinates = new Point();
            this.origin = new Point();
        }

        /// <summary>Calculates the clipping animation attributes.</summary>
        internal void CalculateClipAnimation(ComboBox item, Direction direction, DoubleAnimationUsingKeyFrames daukf, Point spline1,
            Point spline2, long duration, List<Point> collapseRect)
        {
            // Both stay 0 in limited trust when the main window has no content, so any popup
            // height then looks too tall.
            double mainWindowHeight = 0;
            double mainWindowWidth = 0;
            try
            {
                if (CommonPopup.IsLimitedTrust)
                {
                    if (Application.Current.MainWindow.Content != null)
                    {
                        System.Windows.Controls.ContentControl c = Application.Current.MainWindow;
                        mainWindowWidth = ((FrameworkElement)c.Content).ActualWidth;
                        mainWindowHeight = ((FrameworkElement)c.Content).ActualHeight;
                    }
                }
                else
                {
                    Application.Current.MainWindow.PointToScreen(new Point(0, 0));
                    mainWindowHeight = SystemParameters.PrimaryScreenHeight - (Application.Current.MainWindow.PointToScreen(new Point(0, 0))).Y;
                    mainWindowWidth = SystemParameters.PrimaryScreenWidth - (Application.Current.MainWindow.PointToScreen(new Point(0, 0))).X;
                }
            }
            catch (Exception)
            {
                mainWindowHeight = SystemParameters.PrimaryScreenHeight;
                mainWindowWidth = SystemParameters.PrimaryScreenWidth;
            }

            // The long is read as ticks of 100 nanoseconds, so 2,000,000 gives a 0.2 second
            // animation.
            TimeSpan t = new TimeSpan(duration);
            ((SplineDoubleKeyFrame)daukf.KeyFrames[0]).KeySpline.ControlPoint1 = spline1;
            ((SplineDoubleKeyFrame)daukf.KeyFrames[0]).KeySpline.ControlPoint2 = spline2;
            daukf.Duration = new Duration(t);
            ((SplineDoubleKeyFrame)daukf.KeyFrames[0]).KeyTime = t;
            // When an earlier expand stored points, animate back to the Y of the last stored point
            // and skip repositioning.
            if (collapseRect != null && collapseRect.Count > 0)
            {
                ((SplineDoubleKeyFrame)daukf.KeyFrames[0]).Value = collapseRect[collapseRect.Count - 1].Y;
                return;
            }

            // The popup width and height are passed from the ComboBox itself; CalculatePopupOrigin
            // may overwrite item._popupHeight, and the code below reads that field again.
            this.origin = this.CalculatePopupOrigin(item, item._popupWidth, item._popupHeight, mainWindowHeight,
                mainWindowWidth);
            double clipY = 0;
            double borderX = 0;
            double borderY = 0;
            double additionalHeight = 4;

            if (item._resizer != null)
            {
                additionalHeight += item._resizer.ActualHeight;
            }

            double[] clipOverflow = CalculateClipOverflow(item);
            // The 10 pixels of slack keep the edges of the chrome from being clipped.
            item._itemsGridClipRect.Rect = new Rect(0, 0, item._popupWidth + clipOverflow[0] + 10, item._popupHeight + clipOverflow[1] + 10);

            if (vfo == VerticalFlyOut.Down)
            {
                borderX = this.origin.X;
                // The border starts shifted up by the popup plus chrome height minus the box
                // height, hiding it above the clip before it slides to 0.
                borderY = item.ActualHeight - (item._popupHeight + this.CalculateClipOverflow(item)[1]);                
                clipY = item.ActualHeight;
                item._itemsPopup.HorizontalOffset = borderX;
                item._itemsPopup.VerticalOffset = clipY;

                item._itemsBorderTranslate.Y = borderY;
                item._itemsBorderTranslate.X = 0;

                ((SplineDoubleKeyFrame)daukf.KeyFrames[0]).Value = 0;

                // The start point is recorded so a later collapse can return to it.
                collapseRect.Add(new Point(borderX, borderY));

            }
            else
            {
                borderX = this.origin.X;
                // Flying up, the border starts a full popup plus chrome height below its place and
                // slides up to 0.
                borderY = item._popupHeight + this.CalculateClipOverflow(item)[1];
                clipY = this.origin.Y;
                item._itemsPopup.HorizontalOffset = borderX;
                item._itemsPopup.VerticalOffset = clipY;

                item._itemsBorderTranslate.Y = borderY;
                item._itemsBorderTranslate.X = 0;

                ((SplineDoubleKeyFrame)daukf.KeyFrames[0]).Value = 0;

                collapseRect.Add(new Point(borderX, borderY));
            }
        }

        /// <summary>Calculates the origin of the popup.</summary>
        internal Point CalculatePopupOrigin(ComboBox item, double popupWidth, double popupHeight, double aheight, double awidth)
        {
            Point popupOrigin = new Point();
            try
            {
                coordinates = item.TransformToVisual(Tools.GetRootVisual()).Transform(new Point(0, 0));
            }
            catch (Exception)
            {

            }

            // Case choice, with room 300, Y 150, box 20 and popup 200: 150+20+200 exceeds 300, and
            // 150-200 is not above 0, so the roomier side wins. The space below (300-150) is not
            // greater than 150, so the popup flies up with its height cut to 150.
            if ((coordinates.Y) + item.ActualHeight + popupHeight > aheight)
            {
                if (((coordinates.Y) - popupHeight) > 0)
                {
                    // The full popup fits above; half the chrome height is added back to the
                    // offset.
                    popupOrigin.Y = (-item._popupHeight + (this.CalculateClipOverflow(item))[1] / 2);
                    vfo = VerticalFlyOut.Up;
                }
                else
                {
                    if (aheight - coordinates.Y > (coordinates.Y))
                    {
                        popupOrigin.Y =
                            item.ActualHeight;
                        item._itemsScrollViewer.VerticalScrollBarVisibility = ScrollBarVisibility.Visible;
                        // Shrinks the popup to the space left below the box and turns the scroll
                        // bar on so every item can still be reached.
                        item._popupHeight = aheight - coordinates.Y - item.ActualHeight;
                        vfo = VerticalFlyOut.Down;
                    }
                    else
                    {
                        item._popupHeight = coordinates.Y;
                        popupOrigin.Y = (-item._popupHeight);
                        item._itemsScrollViewer.VerticalScrollBarVisibility = ScrollBarVisibility.Visible;
                        vfo = VerticalFlyOut.Up;
                    }
                }
                //avail height for animation used to calc proper animation duration
                if (this.availablePopupHeight == 0)
                {
                    this.availablePopupHeight = item._popupHeight;
                }
            }
            else
            {
                item._itemsScrollViewer.VerticalScrollBarVisibility = ScrollBarVisibility.Hidden;
                vfo = VerticalFlyOut.Down;
                // Without a parent the popup is placed at the top; otherwise it is placed just
                // below the box.
                if (item.Parent == null)
                {
                    popupOrigin.Y =0;
                }
                else
                {
                    popupOrigin.Y =0 + item.ActualHeight;
                }
                //avail height for animation used to calc proper animation duration

                if (this.availablePopupHeight == 0)
                {
                    this.availablePopupHeight = popupHeight;
                }
            }

            return popupOrigin;
        }

        /// <summary>Calculates the overflow.</summary>
        internal double[] CalculateClipOverflow(ComboBox cb)
        {
            // Index 0 holds the extra width and index 1 the extra height; both start at 0.
            double[] retVal = new double[2];

            if (cb._itemsPopupHeader != null)
            {
                retVal[1] += cb._itemsPopupHeader.ActualHeight;
            }

            if (cb._itemsPopupFooter != null)
            {
                retVal[1] += cb._itemsPopupFooter.ActualHeight;
            }

            // The resizer counts only while resizing is enabled.
            if (cb._resizer != null && cb.IsResizable)
            {
                retVal[1] += cb._resizer.ActualHeight;
            }

            if (cb._itemsShadowBorder != null)
            {
                retVal[0] += cb._itemsShadowBorder.Margin.Left + cb._itemsShadowBorder.Margin.Right;
                retVal[1] += cb._itemsShadowBorder.Margin.Top + cb._itemsShadowBorder.Margin.Bottom;
            }

            // The vertical scroll bar's width is always added, even while the bar is hidden.
            retVal[0] += cb._verticalScrollBar.ActualWidth;


            return retVal;
        }
    }
}
