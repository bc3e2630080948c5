using System;
using System.Runtime.InteropServices;

namespace Noahlink_Wireless_Firmware_Upgrader
{
    internal class NativeMethods
    {
        public const int HWND_BROADCAST = 0xffff;
        // WM_APP + 123: posted by a second instance, answered by the main form.
        public const int WM_SHOWME123 = 0x8000 + 123;

        [DllImport("user32")]
        public static extern bool PostMessage(IntPtr hwnd, int msg, IntPtr wparam, IntPtr lparam);
    }
}
