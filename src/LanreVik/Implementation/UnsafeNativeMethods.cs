/*
 * opens a device context for a named driver and reads its capabilities through gdi32, returning
 * the handle as a SafeDCHandle that deletes the context when it is disposed or finalized
 */
using System;
using System.Runtime.InteropServices;
using Microsoft.Win32.SafeHandles;

namespace LanreVik
{
    // Windows' gdi32 functions by P/Invoke
    internal static class UnsafeNativeMethods
    {
        internal sealed class SafeDCHandle : SafeHandleZeroOrMinusOneIsInvalid
        {
            /// <summary>
            /// the interop marshaler builds it on return from CreateDC, and true makes it own, and
            /// so delete, the handle
            /// </summary>
            private SafeDCHandle() : base(true) { }

            protected override bool ReleaseHandle()
            {
                return DeleteDC(handle);
            }
        }

        public static SafeDCHandle CreateDC(string driver)
        {
            return CreateDC(driver, null, null, IntPtr.Zero);
        }

        [DllImport("gdi32.dll", CharSet = CharSet.Unicode)]
        private static extern SafeDCHandle CreateDC(string driver, string device, string output, IntPtr initData);

        [DllImport("gdi32.dll")]
        private static extern bool DeleteDC(IntPtr hdc);

        [DllImport("gdi32.dll")]
        public static extern int GetDeviceCaps(SafeDCHandle hdc, int index);
    }
}
