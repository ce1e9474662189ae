/*
 * P/Invoke declarations for two user32 functions that bring a window to the front and set its show
 * state.
 */
using System;
using System.Runtime.InteropServices;

namespace dalneTor
{
    public static class Win32
    {
        [DllImport("user32.dll")]
        public static extern bool SetForegroundWindow(IntPtr hWnd);

        [DllImport("user32.dll")]
        public static extern bool ShowWindow(IntPtr hWnd, int nCmdShow);
    }
}
