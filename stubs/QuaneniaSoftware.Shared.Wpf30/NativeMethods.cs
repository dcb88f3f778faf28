// Stand-in for the vendor shared base's Win32 interop (QuaneniaSoftware.Windows.Interop.Win32): the input method
// (IME) calls of the syntax editor, declared against imm32.dll. They work on Windows only.
using System;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Interop;
using System.Windows.Media;

namespace QuaneniaSoftware.Windows.Interop.Win32 {

	/// <summary>The input method calls the controls make.</summary>
	public static class NativeMethods {

		private const int CpsComplete = 1;
		private const int NiCompositionStr = 0x15;
		private const int CfsPoint = 0x2;

		[StructLayout(LayoutKind.Sequential)]
		private struct Point32 {
			public int X, Y;
		}

		[StructLayout(LayoutKind.Sequential)]
		private struct Rect32 {
			public int Left, Top, Right, Bottom;
		}

		[StructLayout(LayoutKind.Sequential)]
		private struct CompositionForm {
			public int Style;
			public Point32 CurrentPos;
			public Rect32 Area;
		}

		[DllImport("imm32.dll")]
		private static extern IntPtr ImmGetContext(IntPtr hWnd);

		[DllImport("imm32.dll")]
		private static extern IntPtr ImmAssociateContext(IntPtr hWnd, IntPtr hIMC);

		[DllImport("imm32.dll")]
		[return: MarshalAs(UnmanagedType.Bool)]
		private static extern bool ImmReleaseContext(IntPtr hWnd, IntPtr hIMC);

		[DllImport("imm32.dll")]
		[return: MarshalAs(UnmanagedType.Bool)]
		private static extern bool ImmNotifyIME(IntPtr hIMC, int action, int index, int value);

		[DllImport("imm32.dll")]
		[return: MarshalAs(UnmanagedType.Bool)]
		private static extern bool ImmSetCompositionWindow(IntPtr hIMC, ref CompositionForm form);

		public static IntPtr Imm32ImmGetContext(HwndSource source) {
			return source == null ? IntPtr.Zero : ImmGetContext(source.Handle);
		}

		public static IntPtr Imm32ImmAssociateContext(HwndSource source, IntPtr hIMC) {
			return source == null ? IntPtr.Zero : ImmAssociateContext(source.Handle, hIMC);
		}

		public static void Imm32ImmReleaseContext(HwndSource source, IntPtr hIMC) {
			if (source != null && hIMC != IntPtr.Zero)
				ImmReleaseContext(source.Handle, hIMC);
		}

		/// <summary>Makes the input method take up the newly associated context (nothing to do beyond the association).</summary>
		public static void Imm32RefreshInputContext() {
		}

		/// <summary>Completes the composition string of <paramref name="hIMC"/>.</summary>
		public static void Imm32CompleteComposition(IntPtr hIMC) {
			if (hIMC != IntPtr.Zero)
				ImmNotifyIME(hIMC, NiCompositionStr, CpsComplete, 0);
		}

		/// <summary>Places the composition window of <paramref name="hIMC"/> at <paramref name="caretBounds"/> of <paramref name="visual"/>.</summary>
		public static void Imm32ImmSetCompositionWindow(HwndSource source, IntPtr hIMC, Visual visual, Rect viewportBounds, Rect caretBounds) {
			if (source == null || hIMC == IntPtr.Zero || visual == null || source.RootVisual == null)
				return;
			GeneralTransform transform = visual.TransformToAncestor(source.RootVisual);
			Point position = transform.Transform(caretBounds.TopLeft);
			Rect area = transform.TransformBounds(viewportBounds);
			CompositionForm form = new CompositionForm();
			form.Style = CfsPoint;
			form.CurrentPos.X = (int)position.X;
			form.CurrentPos.Y = (int)position.Y;
			form.Area.Left = (int)area.Left;
			form.Area.Top = (int)area.Top;
			form.Area.Right = (int)area.Right;
			form.Area.Bottom = (int)area.Bottom;
			ImmSetCompositionWindow(hIMC, ref form);
		}
	}
}
