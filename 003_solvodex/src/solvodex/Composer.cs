using System;
using System.Runtime.InteropServices;

namespace solvodex
{
    /// <summary>
    /// P/Invoke bindings to the headset runtime's compositor and settings in the native
    /// SolvodexUnity library. Settings are read and written by a key (an ANSI string the caller
    /// allocates); a getter returns the given default where the runtime has no value.
    /// </summary>
    public static class Composer
    {
        [DllImport("SolvodexUnity", CallingConvention = CallingConvention.Cdecl)]
        public static extern void DpnuSetIntValue(IntPtr key, int value);

        [DllImport("SolvodexUnity", CallingConvention = CallingConvention.Cdecl)]
        public static extern int DpnuGetIntValue(IntPtr key, int defaultValue);

        [DllImport("SolvodexUnity", CallingConvention = CallingConvention.Cdecl)]
        public static extern float DpnuGetFloatValue(IntPtr key, int defaultValue);

        [DllImport("SolvodexUnity", CallingConvention = CallingConvention.Cdecl)]
        public static extern void DpnuSetTextureEx(int layer, IntPtr texture, int eye, int count, solvodexRect viewport);
    }
}
