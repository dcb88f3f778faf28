/*
 * Ties a native IME input context to the window that hosts an editor view, so that the IME
 * composition window follows the caret. Attach creates an instance; unless the app is
 * browser-hosted, its constructor suspends WPF's own input method handling for the view and
 * subscribes to the view's focus and close events. When the view gains keyboard focus with IME
 * enabled, the helper associates the window's input context and installs a message hook, and each
 * WM_IME_COMPOSITION message then repositions the composition window at the caret. When focus is
 * lost, any composition is completed and the previous context is restored; closing the view
 * unsubscribes everything and detaches for good.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using QuaneniaSoftware.Windows.Controls.SyntaxEditor.Implementation;
using QuaneniaSoftware.Windows.Interop.Win32;
using System.Windows;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Input;

namespace QuaneniaSoftware.Windows.Controls.SyntaxEditor.Primitives
{
	internal class ImeCompositionHelper
	{
		// Fields
		private EditorView      editorView;     // The view being tracked
		/// <summary>
		/// Set by SelectSource and reset to zero by Detach; while it is zero,
		/// WhenCompositionChanges does nothing and a focus loss completes no composition.
		/// </summary>
		private IntPtr          hIMC;           // The HIMC for the current source
		private HwndSourceHook  hook;           // The message processing hook used for the current source
		/// <summary>
		/// Returned when this helper's context is associated, so that Detach can put it back on the
		/// window.
		/// </summary>
		private IntPtr          previousHIMC;   // The HIMC of the previously associated window
		/// <summary>
		/// A null value means nothing is attached, and Detach returns at once.
		/// </summary>
		private HwndSource      source;         // The current source

		/// <summary>
		/// Initializes a new instance of the <see cref="ImeCompositionHelper"/> class.
		/// </summary>
		private ImeCompositionHelper(EditorView view)
		{
            if (view == null)
              throw new ArgumentNullException("view");

            // When browser-hosted, editorView stays null, so no events are wired and the instance
            // does nothing.
            if (BrowserInteropHelper.IsBrowserHosted)
                return;

			this.editorView = view;
            this.Initialize();
		}

		private void Detach()
		{
			if (this.source == null)
				return;

			// Undoes SelectSource in reverse order: it removes the hook, restores the window's
			// prior context, then releases the context obtained from it.
			this.source.RemoveHook(this.hook);
			NativeMethods.Imm32ImmAssociateContext(this.source, this.previousHIMC);
			this.previousHIMC = IntPtr.Zero;
			NativeMethods.Imm32ImmReleaseContext(this.source, this.hIMC);
			this.source = (HwndSource) null;
			this.hIMC = IntPtr.Zero;
		}

		private void SelectSource()
		{
			// The hook is null after View_Closed, so a late focus event cannot reattach.
			if ((this.hook == null) || (this.editorView == null))
				return;

			// The result is null when the view is not connected to a presentation source, and then
			// nothing is attached.
			this.source = (HwndSource) PresentationSource.FromVisual((Visual) this.editorView);
			if (this.source == null)
				return;

			this.hIMC = NativeMethods.Imm32ImmGetContext(this.source);
			this.previousHIMC = NativeMethods.Imm32ImmAssociateContext(this.source, this.hIMC);
			this.source.AddHook(this.hook);
			NativeMethods.Imm32RefreshInputContext();
		}
		
		private void Initialize()
		{
			if (this.editorView == null)
                return;
            	// Suspends WPF's input method handling for the view; the native context calls in
            	// this class take its place.
            	System.Windows.Input.InputMethod.SetIsInputMethodSuspended((DependencyObject) this.editorView, true);
            this.editorView.Closed += new RoutedEventHandler(this.View_Closed);
            this.editorView.GotKeyboardFocus += new KeyboardFocusChangedEventHandler(this.View_GotKeyboardFocus);
            this.editorView.LostKeyboardFocus += new KeyboardFocusChangedEventHandler(this.View_LostKeyboardFocus);
            this.hIMC = IntPtr.Zero;
            this.previousHIMC = IntPtr.Zero;
            // Created once and reused across focus cycles; a non-null hook is what lets
            // SelectSource proceed.
            this.hook = new HwndSourceHook(this.HandleSourceMessage);
		}

		private void View_Closed(object sender, RoutedEventArgs e)
		{
			if (this.editorView != null)
			{
                // Removing handlers with new delegate instances works because delegate equality
                // compares the target and the method.
                this.editorView.Closed -= new RoutedEventHandler(this.View_Closed);
                this.editorView.GotKeyboardFocus -= new KeyboardFocusChangedEventHandler(this.View_GotKeyboardFocus);
                this.editorView.LostKeyboardFocus -= new KeyboardFocusChangedEventHandler(this.View_LostKeyboardFocus);
                this.editorView = (EditorView) null;
			}

			// The hook is already null after an earlier close, so a repeated Closed event does
			// nothing more.
			if (this.hook == null)
				return;

			this.Detach();
			this.hook = (HwndSourceHook) null;
		}
		
		private void View_GotKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
		{
			// Attaches only when the owning editor has IME enabled; otherwise a focus gain leaves
			// the window's context untouched.
			if ((this.editorView != null) && (this.editorView.SyntaxEditor != null) && this.editorView.SyntaxEditor.IsImeEnabled)
				this.SelectSource();
		}
		
		private void View_LostKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
		{
			// Finishes any composition in progress before Detach releases the context.
			if (this.hIMC != IntPtr.Zero)
				NativeMethods.Imm32CompleteComposition(this.hIMC);

			this.Detach();
		}

		private void WhenCompositionChanges()
		{
			if ((this.hIMC == IntPtr.Zero) || (this.editorView == null))
				return;

			Rect viewportBounds = this.editorView.TextAreaViewportBounds;
			TextBounds caretBounds = this.editorView.GetCharacterBounds(this.editorView.SyntaxEditor.Caret.Position);
			Rect result = caretBounds.Rect;
            // If the caret's vertical position is not valid, the rectangle is pinned to the top of
            // the text area (Y = 0).
            if (!caretBounds.IsYValid)
                result.Y = 0;

			// Converts the caret rectangle from text-area coordinates to view coordinates, which
			// the native call pairs with the view visual.
			result = this.editorView.TransformFromTextArea(result);
			NativeMethods.Imm32ImmSetCompositionWindow(this.source, this.hIMC, (Visual) this.editorView, viewportBounds, result);
		}

		/// <summary>
		/// Processes messages sent to the current source.
		/// </summary>
		private IntPtr HandleSourceMessage(IntPtr hWnd, int msg, IntPtr wParam, IntPtr lParam, ref bool cancelled)
		{
            const int WM_IME_COMPOSITION = 0x010F;

            if (msg == WM_IME_COMPOSITION)
                this.WhenCompositionChanges();

            // Leaves the handled flag unset, so the message still reaches normal processing.
            return IntPtr.Zero;
		}

        /// <summary>
        /// Initializes a new IME client window that must remain open during the lifetime of the view.
        /// </summary>
        [SuppressMessage("Microsoft.Usage", "CA1806:DoNotIgnoreMethodResults", MessageId = "QuaneniaSoftware.Windows.Controls.SyntaxEditor.Primitives.ImeCompositionHelper")]
        public static void Attach(EditorView view)
        {
          // No reference is kept here; the instance stays reachable through the handlers it
          // subscribes on the view.
          new ImeCompositionHelper(view);
        }		

	}
}
