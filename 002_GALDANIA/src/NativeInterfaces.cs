/*
 * Turns on a blur behind a WPF window through user32's SetWindowCompositionAttribute. EnableBlur
 * builds an AccentPolicy, copies it into unmanaged memory, and passes a
 * WindowCompositionAttributeData that points at it for the window's handle.
 */
using System;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Interop;

namespace GALDANIA
{
    public static class NativeInterfaces
    {
        private const int WCA_ACCENT_POLICY = 19;
        private const int ACCENT_ENABLE_BLURBEHIND = 3;

        [StructLayout(LayoutKind.Sequential)]
        private struct AccentPolicy
        {
            /// <summary>
            /// Only AccentState is set; the other three fields stay zero.
            /// </summary>
            public int AccentState;
            public int AccentFlags;
            public int GradientColor;
            public int AnimationId;
        }

        [StructLayout(LayoutKind.Sequential)]
        private struct WindowCompositionAttributeData
        {
            public int Attribute;
            public IntPtr Data;
            public int SizeOfData;
        }

        [DllImport("user32.dll")]
        private static extern int SetWindowCompositionAttribute(IntPtr hwnd, ref WindowCompositionAttributeData data);

        /// <summary>
        /// Blurs what lies behind the window's transparent parts. The window must have its handle,
        /// as it has from Loaded on.
        /// </summary>
        public static void EnableBlur(Window window)
        {
            IntPtr handle = new WindowInteropHelper(window).Handle;
            AccentPolicy accent = new AccentPolicy();
            accent.AccentState = ACCENT_ENABLE_BLURBEHIND;
            // Four sequential ints make this 16 bytes, which is both the size allocated and
            // SizeOfData.
            int size = Marshal.SizeOf(accent);
            IntPtr accentPtr = Marshal.AllocHGlobal(size);
            try
            {
                // false, because the newly allocated block holds no earlier structure to release.
                Marshal.StructureToPtr(accent, accentPtr, false);
                WindowCompositionAttributeData data = new WindowCompositionAttributeData();
                data.Attribute = WCA_ACCENT_POLICY;
                data.Data = accentPtr;
                data.SizeOfData = size;
                SetWindowCompositionAttribute(handle, ref data);
            }
            finally
            {
                // Runs after the call returns or throws, so the block is freed on every path.
                Marshal.FreeHGlobal(accentPtr);
            }
        }
    }
}
