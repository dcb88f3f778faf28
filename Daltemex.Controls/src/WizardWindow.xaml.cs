/*
 * Hosts a wizard in a window and drives page navigation through routed commands. Setting Wizard
 * attaches the window and shows the wizard's first page. NextPage, PreviousPage and FinishWizard
 * then call delegates that the current page supplies, so each page picks its own successor, and
 * navigation only replaces CurrentPage with what a delegate returns. Finishing runs the page's
 * Done delegate and closes the dialog with a true result. On load the window tries to extend the
 * glass frame over its whole client area and falls back to the system control brush. Left-dragging
 * the window's own surface moves it by screen-space mouse deltas while the mouse is captured.
 */
using System;
using System.Windows;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Controls;

//
// WizardWindow is a custom implementation of a Microsoft Wizard user interface (UI).
// It was written to facilitate custom wizard behavior.
//

namespace Daltemex.Controls {
    /// <summary>
    /// Gets the current page and the command parameter and returns the page to show; a null result
    /// keeps the current page.
    /// </summary>
    public delegate WizardPage NextPageHandler(WizardPage source, object parameter);
    /// <summary>
    /// Returns the page before source; the result is assigned as is, so a null return clears
    /// CurrentPage.
    /// </summary>
    public delegate WizardPage PrevPageHandler(WizardPage source);
    /// <summary>
    /// Runs when the wizard finishes, before the window's dialog result is set.
    /// </summary>
    public delegate void WizardCompleteHandler(WizardPage source, object parameter);


    public partial class WizardWindow : Window {
        /// <summary>
        /// True only from a left press on the window itself until release or lost capture;
        /// OnMouseMove drags only while it is set.
        /// </summary>
        private bool _WindowMoving = false;
        /// <summary>
        /// Last mouse position in screen coordinates; each move applies the delta from here and
        /// then updates it.
        /// </summary>
        private Point _OriginalScreenMousePosition;

        /// <summary>
        /// The change callback hands AttachWindow to the old and new wizards and jumps to the new
        /// wizard's first page.
        /// </summary>
        public static readonly DependencyProperty WizardProperty =
            DependencyProperty.Register("Wizard", typeof(Wizard), typeof(WizardWindow),
                new UIPropertyMetadata(null, WizardPropertyChanged));
        public Wizard Wizard {
            get { return (Wizard)GetValue(WizardProperty); }
            set { SetValue(WizardProperty, value); }
        }


        public static readonly DependencyProperty CurrentPageProperty =
            DependencyProperty.Register("CurrentPage", typeof(WizardPage), typeof(WizardWindow),
                new UIPropertyMetadata(null, CurrentPagePropertyChanged));
        public WizardPage CurrentPage {
            get { return (WizardPage)GetValue(CurrentPageProperty); }
            set { SetValue(CurrentPageProperty, value); }
        }




        public WizardWindow() {
            InitializeComponent();
            // Commands routed to this window, from buttons or DoNext, reach these handlers;
            // FinishWizard is the command declared on the Wizard type.
            CommandBindings.Add(new CommandBinding(NavigationCommands.NextPage, this.ExecuteNextPage));
            CommandBindings.Add(new CommandBinding(NavigationCommands.PreviousPage, this.ExecutePreviousPage));
            CommandBindings.Add(new CommandBinding(Daltemex.Controls.Wizard.FinishWizard, this.ExecuteFinishWizard));
        }

        /// <summary>
        /// Used to navigate to the next page with a button click.
        /// Normally done via bubbling
        /// </summary>
        public void DoNext() {
            // Targeting this window reaches the binding above directly; the page's Next delegate
            // receives a null parameter.
            NavigationCommands.NextPage.Execute(null, this);
        }

        /// <summary>
        /// Internal method to handle the NextPage command.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ExecuteNextPage(object sender, ExecutedRoutedEventArgs e) {
            WizardPage current = this.CurrentPage;
            // With no page, or a page without a Next delegate, the command does nothing.
            if (current == null || current.Next == null) {
                return;
            }
            WizardPage next = current.Next(current, e.Parameter);
            // A page can stay where it is by returning null from Next.
            if (next != null) {
                this.CurrentPage = next;
            }
        }

        /// <summary>
        /// Internal method to handle the PreviousPage command.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ExecutePreviousPage(object sender, ExecutedRoutedEventArgs e) {
            WizardPage current = this.CurrentPage;
            if (current != null && current.Previous != null) {
                this.CurrentPage = current.Previous(current);
            }
        }

        /// <summary>
        /// Internal method to handle the Finish command.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ExecuteFinishWizard(object sender, ExecutedRoutedEventArgs e) {
            WizardPage current = this.CurrentPage;
            // Done is optional; the dialog result is set either way.
            if (current.Done != null) {
                current.Done(current, e.Parameter);
            }
            // Setting DialogResult closes the window; WPF throws if the window was not opened with
            // ShowDialog.
            this.DialogResult = true;
        }



        private static void WizardPropertyChanged(DependencyObject d,
                    DependencyPropertyChangedEventArgs e) {
            WizardWindow wizardwnd = d as WizardWindow;
            Wizard oldWizard = e.OldValue as Wizard;
            // The old wizard gets a null first argument and this window second; the new wizard
            // below gets the reverse.
            if (oldWizard != null)
                oldWizard.AttachWindow(null, wizardwnd);
            Wizard wizard = e.NewValue as Wizard;
            if (wizard != null) {
                wizard.AttachWindow(wizardwnd, null);
                // Replacing the wizard always restarts at its first page.
                wizardwnd.CurrentPage = wizard.FirstPage;
            }
        }

        private static void CurrentPagePropertyChanged(DependencyObject d,
                    DependencyPropertyChangedEventArgs e) {
        }

        /// <summary>
        /// A thickness of -1 on every side asks DWM to extend the frame over the whole client area;
        /// if composition is off or the call throws, the opaque control brush replaces the
        /// transparent background.
        /// </summary>
        private void WindowLoaded(object sender, RoutedEventArgs e) {
            try {
                if (!GlassHelper.ExtendGlassFrame(this, new Thickness(-1)))
                    this.Background = SystemColors.ControlBrush;
            } catch {
                this.Background = SystemColors.ControlBrush;
            }
        }


        private class GlassHelper {
            /// <summary>
            /// Matches the native MARGINS layout of four ints; the casts truncate fractions, so 2.7
            /// becomes 2.
            /// </summary>
            struct MARGINS {
                public MARGINS(Thickness t) {
                    Left = (int)t.Left;
                    Right = (int)t.Right;
                    Top = (int)t.Top;
                    Bottom = (int)t.Bottom;
                }
                public int Left;
                public int Right;
                public int Top;
                public int Bottom;
            }

            /// <summary>
            /// PreserveSig = false turns a failing HRESULT into a thrown exception, which
            /// WindowLoaded catches.
            /// </summary>
            [System.Runtime.InteropServices.DllImport("dwmapi.dll", PreserveSig = false)]
            static extern void DwmExtendFrameIntoClientArea(IntPtr hwnd, ref MARGINS margins);

            /// <summary>
            /// With PreserveSig false, the native out value becomes this method's return value.
            /// </summary>
            [System.Runtime.InteropServices.DllImport("dwmapi.dll", PreserveSig = false)]
            static extern bool DwmIsCompositionEnabled();

            public static bool ExtendGlassFrame(Window window, Thickness margin) {
                if (!DwmIsCompositionEnabled())
                    return false;

                IntPtr hwnd = new WindowInteropHelper(window).Handle;
                // A zero handle means no Win32 window exists yet; WindowLoaded catches the
                // exception and falls back.
                if (hwnd == IntPtr.Zero)
                    throw new InvalidOperationException("The Window must be shown before extending glass.");

                // Set the background to transparent from both the WPF and Win32 perspectives
                window.Background = Brushes.Transparent;
                // Both layers must be transparent, or the extended glass is painted over.
                HwndSource.FromHwnd(hwnd).CompositionTarget.BackgroundColor = Colors.Transparent;

                MARGINS margins = new MARGINS(margin);
                DwmExtendFrameIntoClientArea(hwnd, ref margins);
                return true;
            }
        }

        protected override void OnMouseLeftButtonDown(MouseButtonEventArgs e) {
            // Only presses on the window itself start a drag, so child controls keep their clicks.
            if (e.Source == this) {
                this.Focus();
                this.CaptureMouse();
                // Screen coordinates are used because client coordinates shift as the window
                // moves.
                this._OriginalScreenMousePosition = this.PointToScreen(e.GetPosition(this));
                this._WindowMoving = true;
            }
        }

        protected override void OnMouseLeftButtonUp(MouseButtonEventArgs e) {
            if (this.IsMouseCaptured && this._WindowMoving) {
                this._WindowMoving = false;
                // Releasing capture also raises OnLostMouseCapture, which clears the flag again.
                this.ReleaseMouseCapture();
            }
            base.OnMouseLeftButtonUp(e);
        }

        protected override void OnLostMouseCapture(MouseEventArgs e) {
            // Covers capture taken by the system or another element, so a later move cannot drag
            // the window.
            this._WindowMoving = false;
            base.OnLostMouseCapture(e);
        }

        protected override void OnMouseMove(MouseEventArgs e) {
            base.OnMouseMove(e);
            if (this._WindowMoving) {
                if (e.MouseDevice.LeftButton == MouseButtonState.Pressed) {
                    // Move the window if necessary.
                    Point pt = this.PointToScreen(e.GetPosition(this));
                    // From (100,100) to (105,98) the offset is (5,-2): the window moves right 5
                    // and up 2, and (105,98) becomes the new reference.
                    if (pt != this._OriginalScreenMousePosition) {
                        Vector offset = pt - this._OriginalScreenMousePosition;
                        this._OriginalScreenMousePosition = pt;
                        this.Left += offset.X;
                        this.Top += offset.Y;
                    }
                } else if (e.MouseDevice.Captured == this) {
                    // Mouse is being moved off window.
                    this.ReleaseMouseCapture();
                }
            }
        }

    }
}
