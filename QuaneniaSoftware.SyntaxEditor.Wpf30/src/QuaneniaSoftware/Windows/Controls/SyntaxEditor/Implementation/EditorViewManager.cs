namespace QuaneniaSoftware.Windows.Controls.SyntaxEditor.Implementation
{
    using System.Collections.Generic;
    using System.Windows;

    /// <summary>
    /// Represents a class which coordinates editor view operations.
    /// </summary>
    internal class EditorViewManager
    {
        private QuaneniaSoftware.Windows.Controls.SyntaxEditor.Primitives.EditorView activeView;
        private QuaneniaSoftware.Windows.Controls.SyntaxEditor.Primitives.EditorView leftView;
        private QuaneniaSoftware.Windows.Controls.SyntaxEditor.Primitives.EditorView defaultView;
        private QuaneniaSoftware.Windows.Controls.SyntaxEditor.Primitives.EditorView upperLeftView;
        private QuaneniaSoftware.Windows.Controls.SyntaxEditor.Primitives.EditorView upperView;

        /// <summary>
        /// Gets or sets the active editor view.
        /// </summary>
        internal QuaneniaSoftware.Windows.Controls.SyntaxEditor.Primitives.EditorView ActiveView
        {
            get
            {
                // Ensure active view has been activated
                if (this.activeView == null)
                {
                    this.activeView = this.defaultView;
                    if (this.activeView != null)
                        this.activeView.IsActive = true;
                }

                return this.activeView;
            }
            set
            {
                // Null is ignored, so once a view is active the property can only move to another
                // view; RemoveView clears the field directly when the default view goes away.
                if ((value != null) && (this.activeView != value))
                {
                    QuaneniaSoftware.Windows.Controls.SyntaxEditor.Primitives.EditorView oldEditorView = this.activeView;

                    if (oldEditorView != null)
                        oldEditorView.IsActive = false;

                    // Switch the active view
                    this.activeView = value;
                    this.activeView.IsActive = true;

                    // Keyboard focus follows the switch only when the previous view held it, so an
                    // activation from code does not take focus from other controls.
                    if ((oldEditorView != null) && (oldEditorView.IsKeyboardFocusWithin))
                        this.activeView.Focus();
                }
            }
        }

        /// <summary>
        /// Adds a view.
        /// </summary>
        /// <param name="editor">The <see cref="SyntaxEditor"/> that will own the view.</param>
        /// <param name="placement">A <see cref="EditorViewPlacement"/> indicating the view placement.</param>
        private void AddView(SyntaxEditor editor, EditorViewPlacement placement)
        {
            // Quit if the view already exists
            if (this.IsViewPlacementValid(placement))
                return;

            // Create the container
            QuaneniaSoftware.Windows.Controls.SyntaxEditor.Primitives.EditorView editorView;

            switch (placement)
            {
                case EditorViewPlacement.Default:
                    editorView = this.defaultView = new QuaneniaSoftware.Windows.Controls.SyntaxEditor.Primitives.EditorView(editor, placement);
                    break;

                case EditorViewPlacement.Upper:
                    editorView = this.upperView = new QuaneniaSoftware.Windows.Controls.SyntaxEditor.Primitives.EditorView(editor, placement);
                    break;

                case EditorViewPlacement.Left:
                    editorView = this.leftView = new QuaneniaSoftware.Windows.Controls.SyntaxEditor.Primitives.EditorView(editor, placement);
                    break;

                case EditorViewPlacement.UpperLeft:
                    editorView = this.upperLeftView = new QuaneniaSoftware.Windows.Controls.SyntaxEditor.Primitives.EditorView(editor, placement);
                    break;

                // A placement outside the four known ones gets a view that no field holds, so
                // GetView, Views and RemoveView never find it again.
                default:
                    editorView = new QuaneniaSoftware.Windows.Controls.SyntaxEditor.Primitives.EditorView(editor, placement);
                    break;
            }

            // Add the view
            editor.a(editorView, null);
            // Split flags are refreshed after each add because the default view's ability to split
            // depends on the current split percentages.
            this.UpdateSplitState(editor);

            // Raise the "opened" event
            editor.RaiseEvent(new TextViewEventArgs(editorView) { RoutedEvent = SyntaxEditor.ViewOpenedEvent, Source = editor });

            // Invalidate the arrange state
            editor.InvalidateArrange();
        }

        /// <summary>
        /// Removes a view.
        /// </summary>
        /// <param name="editor">The <see cref="SyntaxEditor"/> that owns the view.</param>
        /// <param name="placement">A <see cref="EditorViewPlacement"/> indicating the view placement.</param>
        private void RemoveView(SyntaxEditor editor, EditorViewPlacement placement)
        {
            // Ignore placements without a view
            if (!this.IsViewPlacementValid(placement))
                return;

            // Find the view
            QuaneniaSoftware.Windows.Controls.SyntaxEditor.Primitives.EditorView editorView = this.GetView(placement);
            // A non-default view being removed passes activation back to the default view before
            // it is torn down, so the active view never points at a detached pane.
            editorView.IsActive = false;

            // When the default view itself goes there is nothing to fall back to, so the field is
            // cleared and the getter picks the next default view.
            if (editorView.Placement == EditorViewPlacement.Default)
                this.activeView = null;
            else
                editor.a(this.defaultView);

            editorView.l();

            switch (placement)
            {
                case EditorViewPlacement.Default:
                    this.defaultView = null;
                    break;

                case EditorViewPlacement.Upper:
                    this.upperView = null;
                    break;

                case EditorViewPlacement.Left:
                    this.leftView = null;
                    break;

                case EditorViewPlacement.UpperLeft:
                    this.upperLeftView = null;
                    break;
            }

            // Remove the view
            editor.a(null, editorView);
            this.UpdateSplitState(editor);
            editor.InvalidateArrange();
        }

        /// <summary>
        /// Returns a view for a placement.
        /// </summary>
        /// <param name="placement">The <see cref="EditorViewPlacement"/> indicating where the view is located.</param>
        /// <returns>An <see cref="EditorView"/> instance.</returns>
        internal QuaneniaSoftware.Windows.Controls.SyntaxEditor.Primitives.EditorView GetView(EditorViewPlacement placement)
        {
            switch (placement)
            {
                case EditorViewPlacement.Default:
                    return this.defaultView;

                case EditorViewPlacement.Upper:
                    return this.upperView;

                case EditorViewPlacement.Left:
                    return this.leftView;

                case EditorViewPlacement.UpperLeft:
                    return this.upperLeftView;
            }

            return null;
        }

        /// <summary>
        /// Gets a value indicating whether the editor has a horizontal view split.
        /// </summary>
        /// <value><c>true</c> if the editor has a horizontal view split; otherwise, <c>false</c>.</value>
        private bool HasHorizontalSplit
        {
            get { return (this.IsViewPlacementValid(EditorViewPlacement.Upper)); }
        }

        /// <summary>
        /// Gets a value indicating whether the editor has a vertical view split.
        /// </summary>
        /// <value><c>true</c> if the editor has a vertical view split; otherwise, <c>false</c>.</value>
        private bool HasVerticalSplit
        {
            get { return (this.IsViewPlacementValid(EditorViewPlacement.Left)); }
        }

        /// <summary>
        /// Gets a value indicating whether there are open views.
        /// </summary>
        /// <value><c>true</c> if there are open views; otherwise, <c>false</c>.</value>
        private bool HasViews
        {
            get { return ((this.defaultView != null) || (this.upperView != null) || (this.leftView != null) || (this.upperLeftView != null)); }
        }

        /// <summary>
        /// Resets the views.
        /// </summary>
        /// <param name="editor">The <see cref="SyntaxEditor"/> that owns the views.</param>
        internal void ResetViews(SyntaxEditor editor)
        {
            this.RefreshSplits(editor);
        }

        /// <summary>
        /// Occurs when the text in the source has changed.
        /// </summary>
        /// <param name="range">A <see cref="QuaneniaSoftware.Text.TextSnapshotRange"/> that has information about the text change.  Can be deleted if the source was destroyed.</param>
        internal void ForwardRangeChange(QuaneniaSoftware.Text.TextSnapshotRange range)
        {
            IEditorView activeView = this.ActiveView;
            if (activeView != null)
            {
                if (activeView.SyntaxEditor != null)
                {
                    // View updates run on the editor's dispatcher thread; the work is queued
                    // through the active view's editor, so nothing is forwarded while no view is
                    // open or the view has no editor.
                    DispatcherHelper.InvokeOnDispatcher<object>(activeView.SyntaxEditor, (state) =>
                    {
                        // A deleted range carries no usable snapshot, so every open view is reset
                        // rather than matched by document.
                        if (range.IsDeleted)
                        {
                            if (this.upperLeftView != null)
                                this.upperLeftView.t();
                            if (this.upperView != null)
                                this.upperView.t();
                            if (this.leftView != null)
                                this.leftView.t();
                            if (this.defaultView != null)
                                this.defaultView.t();
                        }
                        else
                        {
                            // The null check must come first, since the condition dereferences the
                            // view's current snapshot.
                            if ((this.upperLeftView != null) && (range.Snapshot.Document == this.upperLeftView.CurrentSnapshot.Document))
                                ((QuaneniaSoftware.Windows.Controls.SyntaxEditor.Primitives.TextView)this.upperLeftView).a(range);
                            if ((this.upperView != null) && (range.Snapshot.Document == this.upperView.CurrentSnapshot.Document))
                                ((QuaneniaSoftware.Windows.Controls.SyntaxEditor.Primitives.TextView)this.upperView).a(range);
                            if ((this.leftView != null) && (range.Snapshot.Document == this.leftView.CurrentSnapshot.Document))
                                ((QuaneniaSoftware.Windows.Controls.SyntaxEditor.Primitives.TextView)this.leftView).a(range);
                            if ((this.defaultView != null) && (range.Snapshot.Document == this.defaultView.CurrentSnapshot.Document))
                                ((QuaneniaSoftware.Windows.Controls.SyntaxEditor.Primitives.TextView)this.defaultView).a(range);
                        }
                    }, null);
                }
            }
        }

        /// <summary>
        /// Notifies the views that the text source range was deleted.
        /// </summary>
        internal void NotifyRangeDeleted()
        {
            this.ForwardRangeChange(QuaneniaSoftware.Text.TextSnapshotRange.Deleted);
        }

        /// <summary>
        /// Occurs when the text in the source has changed.
        /// </summary>
        /// <param name="e">The event arguments describing the snapshot change.</param>
        internal void ForwardSnapshotChange(QuaneniaSoftware.Text.TextSnapshotChangedEventArgs e)
        {
            IEditorView activeView = this.ActiveView;
            if (activeView != null)
            {
                if (activeView.SyntaxEditor != null)
                {
                    // Unlike range changes, every open view receives the new snapshot and text
                    // change, whatever its document.
                    DispatcherHelper.InvokeOnDispatcher<object>(activeView.SyntaxEditor, (state) =>
                    {
                        if (this.upperLeftView != null)
                            ((QuaneniaSoftware.Windows.Controls.SyntaxEditor.Primitives.TextView)this.upperLeftView).a(e.NewSnapshot, e.TextChange);
                        if (this.upperView != null)
                            ((QuaneniaSoftware.Windows.Controls.SyntaxEditor.Primitives.TextView)this.upperView).a(e.NewSnapshot, e.TextChange);
                        if (this.leftView != null)
                            ((QuaneniaSoftware.Windows.Controls.SyntaxEditor.Primitives.TextView)this.leftView).a(e.NewSnapshot, e.TextChange);
                        if (this.defaultView != null)
                            ((QuaneniaSoftware.Windows.Controls.SyntaxEditor.Primitives.TextView)this.defaultView).a(e.NewSnapshot, e.TextChange);
                    }, null);
                }
            }
        }

        /// <summary>
        /// Performs the necessary foundation work for the <see cref="SyntaxEditor.HorizontalSplitPercentage"/> property being changed.
        /// </summary>
        /// <param name="editor">The <see cref="SyntaxEditor"/> the property relates to.</param>
        internal void UpdateHorizontalSplit(SyntaxEditor editor)
        {
            // Split changes before the first view exists are ignored; RefreshSplits creates the
            // default view.
            if (!this.HasViews)
                return;

            bool isAdding = false;
            bool isMoving = false;
            bool isRemoving = false;
            // A percentage of exactly zero means no horizontal split; any other value either adds
            // the upper row or moves an existing one.
            double splitPercentage = editor.HorizontalSplitPercentage;

            if (splitPercentage == 0)
            {
                isRemoving = true;

                // Remove the view row presenters
                if (this.HasVerticalSplit)
                {
                    this.RemoveView(editor, EditorViewPlacement.UpperLeft);
                    this.RemoveView(editor, EditorViewPlacement.Upper);
                }
                else
                    this.RemoveView(editor, EditorViewPlacement.Upper);
            }
            else if (this.HasHorizontalSplit)
            {
                isMoving = true;
            }
            else
            {
                isAdding = true;

                // Add the new row views
                if (this.HasVerticalSplit)
                {
                    this.AddView(editor, EditorViewPlacement.Upper);
                    this.AddView(editor, EditorViewPlacement.UpperLeft);
                }
                else
                    this.AddView(editor, EditorViewPlacement.Upper);
            }

            // New panes start scrolled to where the pane below them was, e.g. Upper takes
            // Default's first visible position and UpperLeft takes Left's.
            if (isAdding)
            {
                // Copy the original view positions to the new views
                this.GetView(EditorViewPlacement.Upper).FirstVisiblePosition = this.GetView(EditorViewPlacement.Default).FirstVisiblePosition;
                if (this.HasVerticalSplit)
                    this.GetView(EditorViewPlacement.UpperLeft).FirstVisiblePosition = this.GetView(EditorViewPlacement.Left).FirstVisiblePosition;

                // Raise the view split added event
                editor.RaiseEvent(new RoutedEventArgs(SyntaxEditor.ViewSplitAddedEvent, editor));
            }
            else if (isMoving)
            {
                // Raise the view split moved event
                editor.RaiseEvent(new RoutedEventArgs(SyntaxEditor.ViewSplitMovedEvent, editor));
            }
            else if (isRemoving)
            {
                // Raise the view split removed event
                editor.RaiseEvent(new RoutedEventArgs(SyntaxEditor.ViewSplitRemovedEvent, editor));
            }
        }

        /// <summary>
        /// Detaches the views.
        /// </summary>
        internal void DetachViews()
        {
            var children = this.Views;
            foreach (var child in children)
                child.n();
        }

        /// <summary>
        /// Attaches the views.
        /// </summary>
        internal void AttachViews()
        {
            var children = this.Views;
            foreach (var child in children)
                child.m();
        }

        /// <summary>
        /// Performs the necessary foundation work for the <see cref="SyntaxEditor.VerticalSplitPercentage"/> property being changed.
        /// </summary>
        /// <param name="editor">The <see cref="SyntaxEditor"/> the property relates to.</param>
        internal void UpdateVerticalSplit(SyntaxEditor editor)
        {
            // Split changes before the first view exists are ignored; RefreshSplits creates the
            // default view.
            if (!this.HasViews)
                return;

            bool isAdding = false;
            bool isMoving = false;
            bool isRemoving = false;
            // A percentage of exactly zero means no vertical split; any other value either adds
            // the left column or moves an existing one.
            double splitPercentage = editor.VerticalSplitPercentage;

            if (splitPercentage == 0)
            {
                isRemoving = true;

                // Remove the view column presenters
                if (this.HasHorizontalSplit)
                {
                    this.RemoveView(editor, EditorViewPlacement.UpperLeft);
                    this.RemoveView(editor, EditorViewPlacement.Left);
                }
                else
                    this.RemoveView(editor, EditorViewPlacement.Left);
            }
            else if (this.HasVerticalSplit)
            {
                isMoving = true;
            }
            else
            {
                isAdding = true;

                // Add the new column views
                if (this.HasHorizontalSplit)
                {
                    this.AddView(editor, EditorViewPlacement.Left);
                    this.AddView(editor, EditorViewPlacement.UpperLeft);
                }
                else
                    this.AddView(editor, EditorViewPlacement.Left);
            }

            // New panes start scrolled to where the pane to their right was, e.g. Left takes
            // Default's first visible position and UpperLeft takes Upper's.
            if (isAdding)
            {
                // Copy the original view positions to the new views
                this.GetView(EditorViewPlacement.Left).FirstVisiblePosition = this.GetView(EditorViewPlacement.Default).FirstVisiblePosition;
                if (this.HasHorizontalSplit)
                    this.GetView(EditorViewPlacement.UpperLeft).FirstVisiblePosition = this.GetView(EditorViewPlacement.Upper).FirstVisiblePosition;

                // Raise the view split added event
                editor.RaiseEvent(new RoutedEventArgs(SyntaxEditor.ViewSplitAddedEvent, editor));
            }
            else if (isMoving)
            {
                // Raise the view split moved event
                editor.RaiseEvent(new RoutedEventArgs(SyntaxEditor.ViewSplitMovedEvent, editor));
            }
            else if (isRemoving)
            {
                // Raise the view split removed event
                editor.RaiseEvent(new RoutedEventArgs(SyntaxEditor.ViewSplitRemovedEvent, editor));
            }
        }

        /// <summary>
        /// Refreshes all the views.
        /// </summary>
        internal void RefreshViews()
        {
            var children = this.Views;
            foreach (var child in children)
                child.o();
        }

        /// <summary>
        /// Collapses all the views and notifies them that the text source range was deleted.
        /// </summary>
        internal void CollapseViews()
        {
            // Views are collapsed first, then all of them are reset through the deleted-range
            // path.
            var children = this.Views;
            foreach (var child in children)
                child.k();
            this.NotifyRangeDeleted();
        }

        /// <summary>
        /// Removes the view splits, or creates the default view when there are no views.
        /// </summary>
        /// <param name="editor">The <see cref="SyntaxEditor"/> that owns the views.</param>
        internal void RefreshSplits(SyntaxEditor editor)
        {
            // With no views only the default view is created; otherwise every split pane is
            // removed and the default view is kept.
            if (!this.HasViews)
            {
                this.AddView(editor, EditorViewPlacement.Default);
                return;
            }

            if (this.IsViewPlacementValid(EditorViewPlacement.Upper))
            {
                // Remove the view row presenters
                this.RemoveView(editor, EditorViewPlacement.Upper);
            }
            if (this.IsViewPlacementValid(EditorViewPlacement.UpperLeft))
            {
                // Remove the view cell presenters
                this.RemoveView(editor, EditorViewPlacement.UpperLeft);
            }
            if (this.IsViewPlacementValid(EditorViewPlacement.Left))
            {
                // Remove the view column presenters
                this.RemoveView(editor, EditorViewPlacement.Left);
            }
        }

        /// <summary>
        /// Updates the split state of the default view and clears splits that are no longer allowed.
        /// </summary>
        /// <param name="editor">The <see cref="SyntaxEditor"/>.</param>
        internal void UpdateSplitState(SyntaxEditor editor)
        {
            if (this.defaultView != null)
            {
                // The default view offers a split only when the editor allows it and no split of
                // that direction exists yet.
                this.defaultView.CanSplitHorizontally = (editor.CanSplitHorizontally && (editor.HorizontalSplitPercentage == 0));
                this.defaultView.CanSplitVertically = (editor.CanSplitVertically && (editor.VerticalSplitPercentage == 0));
            }

            // Setting the percentage to zero removes a split the editor no longer allows, through
            // the percentage change handling.
            if ((!editor.CanSplitHorizontally) && (this.HasHorizontalSplit))
                editor.HorizontalSplitPercentage = 0;
            if ((!editor.CanSplitVertically) && (this.HasVerticalSplit))
                editor.VerticalSplitPercentage = 0;
        }

        /// <summary>
        /// Returns whether a view placement is valid.
        /// </summary>
        /// <param name="placement">A <see cref="EditorViewPlacement"/> indicating the view placement.</param>
        /// <returns><c>true</c> if the view placement is valid; otherwise, <c>false</c>.</returns>
        private bool IsViewPlacementValid(EditorViewPlacement placement)
        {
            return (this.GetView(placement) != null);
        }

        /// <summary>
        /// Gets a collection of all the open editor views.
        /// </summary>
        /// <returns>An <see cref="ICollection{T}"/> of <see cref="EditorView"/> instances.</returns>
        internal ICollection<QuaneniaSoftware.Windows.Controls.SyntaxEditor.Primitives.EditorView> Views
        {
            get
            {
                // A new list is built on each read, so callers may iterate it while views are
                // added or removed; order is upper-left, upper, left, default.
                var result = new List<QuaneniaSoftware.Windows.Controls.SyntaxEditor.Primitives.EditorView>();

                if (this.upperLeftView != null)
                    result.Add(this.upperLeftView);
                if (this.upperView != null)
                    result.Add(this.upperView);
                if (this.leftView != null)
                    result.Add(this.leftView);
                if (this.defaultView != null)
                    result.Add(this.defaultView);

                return result;
            }
        }
    }
}
