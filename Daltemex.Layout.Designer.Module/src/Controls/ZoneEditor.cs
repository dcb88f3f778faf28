using System;
using Daltemex.Presentation.Zones;
using System.Windows;
using System.Windows.Controls;

namespace Daltemex.Presentation.Design.Controls
{
    /// <summary>
    /// Base FrameworkElement for zone editors.
    /// </summary>
    public abstract class ZoneEditor : Border
    {
        /// <summary>
        /// Creates a <see cref="ZoneEditor"/> instance.
        /// </summary>
        protected ZoneEditor()
        { }
    }

    /// <summary>
    /// Overlays an editor on the design canvas, sized and placed to match the zone being edited,
    /// for one zone at a time.
    /// </summary>
    public abstract class ZoneEditor<T> : ZoneEditor where T : BaseZone, IEditableZone
    {
        #region Constructors

        /// <summary>
        /// Creates a <see cref="ZoneEditor{T}"/> instance.
        /// </summary>
        /// <param name="designLayer"></param>
        protected ZoneEditor(Canvas designLayer)
        {
            DesignLayer = designLayer;
        }

        #endregion

        #region Properties

        /// <summary>
        /// Gets the design layer that this editor will be added to.
        /// </summary>
        protected Canvas DesignLayer { get; private set; }

        /// <summary>
        /// Gets the zone being edited by this control.
        /// </summary>
        public T CurrentZone { get; private set; }

        /// <summary>
        /// Gets a value indicating whether the editor is currently being edited.
        /// </summary>
        public bool IsEditing { get; private set; }

        #endregion

        #region Methods

        /// <summary>
        /// Informs the editor that a zone is being edited.
        /// </summary>
        /// <param name="zone">The zone being edited.</param>
        public void BeginEdit(T zone)
        {
            if (IsEditing)
            {
                // Only one zone can be edited at once; EndEdit must run before the next BeginEdit.
                throw new InvalidOperationException("This zone is already being edited.");
            }
            IsEditing = true;
            zone.BeginEdit();
            CurrentZone = zone;
            Visibility = Visibility.Visible;
            // The editor adds itself to the canvas here and removes itself in EndEdit, so it must
            // not already have another parent.
            DesignLayer.Children.Add(this);
            // Follows the zone's layout so the overlay keeps tracking it after it moves or
            // resizes.
            CurrentZone.LayoutUpdated += Zone_LayoutUpdated;
            BeginEditCore(zone);
            UpdateLocation();
        }

        /// <summary>
        /// Provides newly edited zones via the BeginEdit method.
        /// </summary>
        /// <param name="zone"></param>
        protected virtual void BeginEditCore(T zone)
        { }

        private void Zone_LayoutUpdated(object sender, EventArgs e)
        {
            UpdateLocation();
        }

        /// <summary>
        /// Updates the location of the zones being edited.
        /// </summary>
        protected void UpdateLocation()
        {
            if (IsEditing)
            {
                try
                {
                    // Goes through screen coordinates so the overlay lines up even when the zone
                    // and the canvas sit in different parts of the visual tree.
                    Point p = DesignLayer.PointFromScreen(CurrentZone.PointToScreen(new Point()));
                    // Offset by the border thickness so the inside of the border lines up with the
                    // zone's corner.
                    Canvas.SetLeft(this, p.X - BorderThickness.Left);
                    Canvas.SetTop(this, p.Y - BorderThickness.Top);
                    Width = CurrentZone.Width;
                    Height = CurrentZone.Height;
                }
                catch (InvalidOperationException)
                { }
            }
        }

        /// <summary>
        /// Informs the zone editor that it is no longer being edited.
        /// </summary>
        /// <param name="keep">True if the zone should be updated from the editor's values, false if the zone should be restored.</param>
        public void EndEdit(bool keep)
        {
            if (!IsEditing)
            {
                throw new InvalidOperationException("No zone is currently being edited.");
            }
            // The subclass handles keep or revert first, while CurrentZone is still set.
            EndEditCore(keep);
            Visibility = Visibility.Collapsed;
            CurrentZone.LayoutUpdated -= Zone_LayoutUpdated;
            DesignLayer.Children.Remove(this);
            // Forces a layout pass after removing the overlay, before the zone is told that
            // editing has ended.
            DesignLayer.UpdateLayout();
            T zone = CurrentZone;
            // Cleared before zone.EndEdit so the editor no longer reports the zone as its current
            // one during that call.
            CurrentZone = null;
            zone.EndEdit();
            IsEditing = false;
        }

        /// <summary>
        /// Informs zone editors of the end of editing.
        /// </summary>
        /// <param name="keep"></param>
        protected virtual void EndEditCore(bool keep)
        { }

        #endregion
    }
}
