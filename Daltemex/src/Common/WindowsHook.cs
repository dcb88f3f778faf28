/*
 * Installs a Windows hook of a chosen type for the thread that constructs it, and removes it on
 * Dispose or finalization. Each native callback goes through HookCallback, which gives the
 * caller's delegate the first chance to handle it and then passes it along the hook chain.
 */
using System;
using System.Runtime.InteropServices;
using Daltemex.Win32;

namespace Daltemex.Common
{
	/// <summary>
	/// Managed Win32 Hook implementation.
	/// </summary>
	public sealed class WindowsHook : IDisposable
    {
        #region DllImports

        [DllImport("kernel32.dll")]
        private static extern uint GetCurrentThreadId();
        [DllImport("user32.dll")]
        private static extern IntPtr SetWindowsHookEx(HookType code, HookProc func, IntPtr hInstance, uint threadID);
        [DllImport("user32.dll")]
        private static extern bool UnhookWindowsHookEx(IntPtr hhk);
        [DllImport("user32.dll")]
        private static extern int CallNextHookEx(IntPtr hhk, int nCode, IntPtr wParam, IntPtr lParam);

        #endregion

        #region Delegats

        /// <summary>
        /// Has the same signature as the native hook procedure; returning non-zero from the
        /// caller's handler stops the call from reaching the next hook.
        /// </summary>
        public delegate int HookProc(int code, IntPtr wParam, IntPtr lParam);

        #endregion

        #region Fields

        /// <summary>
        /// Keeps the delegate that was handed to native code reachable, so the garbage collector
        /// cannot collect it while the hook is installed.
        /// </summary>
        private HookProc hookCallback = null;
        private HookProc _HookHandler = null;
        /// <summary>
        /// Zero means the hook was never installed or has already been removed.
        /// </summary>
        private IntPtr _HookHandle = IntPtr.Zero;
        #endregion Fields

        #region Properties

        public HookType HookType { get; private set; }

        public uint ThreadID { get; private set; }

        #endregion Properties

        #region Constructors

        /// <summary>
        /// Constructor of WindowsHook.
        /// </summary>
        /// <param name="hookType">The type hook of the hook want to set.</param>
        /// <param name="hookProc">The hook callback function</param>
        public WindowsHook(HookType hookType, HookProc hookProc)
        {
            this._HookHandler = hookProc;
            // The current thread's ID, together with a zero module handle, limits the hook to this
            // thread.
            this.ThreadID = GetCurrentThreadId();
            this.hookCallback = new HookProc(this.HookCallback);
            this.HookType = hookType;
            // On failure SetWindowsHookEx returns zero instead of throwing, and Dispose then skips
            // the unhook call.
            this._HookHandle = SetWindowsHookEx(hookType, this.hookCallback, IntPtr.Zero, this.ThreadID);
        }

        /// <summary>
        /// Finalize method.
        /// </summary>
        ~WindowsHook()
        {
            // Unhooks even when Dispose was never called.
            Dispose(false);
        }

        #endregion Constructors
        #region Private Methods

        private int HookCallback(int code, IntPtr wParam, IntPtr lParam)
        {
            // A negative code has to be passed on unprocessed.
            if (code < 0)
            {
                return CallNextHookEx(IntPtr.Zero, code, wParam, lParam);
            }
            // The local copy keeps a concurrent Dispose from nulling the handler between the check
            // and the call.
            var localHookHandle = _HookHandler;

            if (localHookHandle != null)
            {
                int rtnValue = localHookHandle(code, wParam, lParam);

                // Zero means not handled, so the call continues to the next hook.
                if (rtnValue != 0)
                {
                    return rtnValue;
                }
            }
            return CallNextHookEx(IntPtr.Zero, code, wParam, lParam);
        }

        #endregion Private Methods
        #region IDisposable Members

        /// <summary>
        /// Dispose.
        /// </summary>
        public void Dispose()
        {
            this.Dispose(true);
            // The hook is already removed, so the finalizer has nothing left to do.
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Dispose.
        /// </summary>
        /// <param name="disposing">Dispose all hook resources if true, otherwise dispose unmanaged resource only.</param>
        protected void Dispose(bool disposing)
        {
            // The handler is cleared first so that callbacks arriving during teardown fall through
            // to CallNextHookEx; both disposing values do the same work, and repeated calls do
            // nothing because the handle is zeroed.
            _HookHandler = null;
            if (this._HookHandle != IntPtr.Zero)
            {
                UnhookWindowsHookEx(this._HookHandle);
                this._HookHandle = IntPtr.Zero;
            }
        }
        #endregion IDisposable Members
    }
}
