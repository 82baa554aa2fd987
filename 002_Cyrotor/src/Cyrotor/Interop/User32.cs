/*
 * Declares user32 imports with their constants, structs and flag enums. They cover finding
 * windows, reading key state, sending synthetic key events, querying monitor bounds, showing
 * message boxes and changing the cursor. For monitor bounds, a caller gets a handle from
 * MonitorFromWindow and passes it to GetMonitorInfo, with the struct's cbSize set beforehand.
 */
namespace Cyrotor.Interop
{
    using System;
    using System.Runtime.InteropServices;

    public static class User32
    {
        internal const string Dll = "user32";
        /// <summary>
        /// These are dwFlags values for MonitorFromWindow. They choose what it returns when the
        /// window touches no monitor: null (0), the primary monitor (1) or the nearest monitor (2).
        /// </summary>
        public const int MONITOR_DEFAULTTONEAREST = 2;
        public const int MONITOR_DEFAULTTONULL = 0;
        public const int MONITOR_DEFAULTTOPRIMARY = 1;
        /// <summary>
        /// These are dwFlags values for keybd_event. KEYDOWN is 0, meaning no flag, so releasing an
        /// extended key uses KEYUP | EXTENDEDKEY, which is 3.
        /// </summary>
        public const uint KEYEVENTF_EXTENDEDKEY = 1;
        public const uint KEYEVENTF_KEYDOWN = 0;
        public const uint KEYEVENTF_KEYUP = 2;
        /// <summary>
        /// Virtual-key codes usable with GetKeyState and keybd_event. VK_CAPSLOCK is written in
        /// decimal: 20 is 0x14.
        /// </summary>
        public const byte VK_SHIFT = 0x10;
        public const byte VK_LSHIFT = 0xA0;
        public const byte VK_RSHIFT = 0xA1;
        public const byte VK_NUMLOCK = 0x90;
        public const byte VK_CAPSLOCK = 20;

        [DllImport("user32", EntryPoint="FindWindow", SetLastError=true)]
        public static extern IntPtr FindWindow(string className, string windowTitle);

        [DllImport("user32", EntryPoint="FindWindowEx", SetLastError=true)]
        public static extern IntPtr FindWindowEx(IntPtr parentHandle, IntPtr childAfter, string className, string windowTitle);

        [DllImport("user32", EntryPoint="GetForegroundWindow")]
        public static extern IntPtr GetForegroundWindow();

        /// <summary>
        /// Fills a 256-byte array with one entry per virtual-key code and returns nonzero on
        /// success.
        /// </summary>
        [DllImport("user32", EntryPoint="GetKeyboardState")]
        public static extern int GetKeyboardState(byte[] lpKeyState);

        /// <summary>
        /// The high bit of the result is set while the key is down. The low bit holds the toggle
        /// state, as for caps lock or num lock.
        /// </summary>
        [DllImport("user32", CharSet=CharSet.Auto, EntryPoint="GetKeyState", ExactSpelling=true)]
        public static extern short GetKeyState(int keyCode);

        [DllImport("user32", CharSet=CharSet.Auto, EntryPoint="GetMonitorInfo")]
        public static extern bool GetMonitorInfo(IntPtr hmonitor, ref MONITORINFO info);

        /// <summary>
        /// Binds the same native entry as GetMonitorInfo. The native side picks the layout from
        /// cbSize, so cbSize must equal Marshal.SizeOf of MONITORINFOEX before the call.
        /// </summary>
        [DllImport("user32", CharSet=CharSet.Auto, EntryPoint="GetMonitorInfo")]
        public static extern bool GetMonitorInfoEx(IntPtr hmonitor, ref MONITORINFOEX info);

        /// <summary>
        /// type is an OR of one value each from MessageBoxButtons, MessageBoxIcon,
        /// MessageBoxDefaultButton, MessageBoxModality and MessageBoxOptions. The result is the id
        /// of the button pressed.
        /// </summary>
        [DllImport("user32", CharSet=CharSet.Unicode, EntryPoint="MessageBox")]
        public static extern int MessageBox(IntPtr handle, string text, string caption, uint type);

        [DllImport("user32", EntryPoint="MonitorFromWindow")]
        public static extern IntPtr MonitorFromWindow(IntPtr hwnd, uint dwFlags);

        [DllImport("user32", EntryPoint="keybd_event")]
        public static extern void keybd_event(byte bVk, byte bScan, uint dwFlags, int dwExtraInfo);

        [DllImport("user32", EntryPoint="LoadCursorFromFile")]
        public static extern IntPtr LoadCursorFromFile(string lpFileName);

        [DllImport("user32", CharSet=CharSet.Auto, EntryPoint="SetClassLong")]
        public static extern IntPtr SetClassLong(HandleRef hWnd, int nIndex, int dwNewLong);

        /// <summary>
        /// Binds the same native entry as SetClassLong, with unsigned types. It returns the
        /// previous class value.
        /// </summary>
        [DllImport("user32", EntryPoint="SetClassLong")]
        public static extern uint SetClassLongPtr32(HandleRef hWnd, int nIndex, uint dwNewLong);

        [DllImport("user32", CharSet=CharSet.Auto, EntryPoint="SetCursor", ExactSpelling=true)]
        public static extern IntPtr SetCursor(IntPtr hCursor);

        [StructLayout(LayoutKind.Sequential, Pack=4)]
        public struct MONITORINFO
        {
            /// <summary>
            /// Must be set to Marshal.SizeOf of this struct before GetMonitorInfo is called.
            /// </summary>
            public int cbSize;
            public User32.RECT rcMonitor;
            /// <summary>
            /// rcMonitor is the full monitor rectangle. rcWork is that rectangle minus taskbars and
            /// docked bars.
            /// </summary>
            public User32.RECT rcWork;
            /// <summary>
            /// Bit 1 marks the primary monitor.
            /// </summary>
            public uint dwFlags;
        }

        [StructLayout(LayoutKind.Sequential, CharSet=CharSet.Auto)]
        public struct MONITORINFOEX
        {
            public int cbSize;
            public User32.RECT rcMonitor;
            public User32.RECT rcWork;
            public uint dwFlags;
            /// <summary>
            /// Fixed 32-character device name buffer, marshalled inline in the struct.
            /// </summary>
            [MarshalAs(UnmanagedType.ByValArray, SizeConst=0x20)]
            public char[] szDevice;
        }

        [Flags]
        public enum MessageBoxButtons : uint
        {
            /// <summary>
            /// Button sets share the low four bits rather than being separate bits, so exactly one
            /// is combined with the other groups. Ok (0) applies when none is given.
            /// </summary>
            AbortRetryIgnore = 2,
            CancelTryContinue = 6,
            Help = 0x4000,
            Ok = 0,
            OkCancel = 1,
            RetryCancel = 5,
            YesNo = 4,
            YesNoCancel = 3
        }

        [Flags]
        public enum MessageBoxDefaultButton : uint
        {
            /// <summary>
            /// Values step by 0x100, so Button4 (0x300) is Button2 | Button3. Button1 is 0.
            /// </summary>
            Button1 = 0,
            Button2 = 0x100,
            Button3 = 0x200,
            Button4 = 0x300
        }

        [Flags]
        public enum MessageBoxIcon : uint
        {
            /// <summary>
            /// Several names share one value: Error, Hand and Stop are 0x10, Asterisk and
            /// Information are 0x40, and Exclamation and Warning are 0x30.
            /// </summary>
            Asterisk = 0x40,
            Error = 0x10,
            Exclamation = 0x30,
            Hand = 0x10,
            Information = 0x40,
            Question = 0x20,
            Stop = 0x10,
            Warning = 0x30
        }

        [Flags]
        public enum MessageBoxModality : uint
        {
            Modal = 0,
            SystemModal = 0x1000,
            TaskModal = 0x2000
        }

        [Flags]
        public enum MessageBoxOptions : uint
        {
            DefaultDesktopOnly = 0x20000,
            Right = 0x80000,
            RTLReading = 0x100000,
            ServiceNotification = 0x200000,
            SetForeground = 0x10000,
            TopMost = 0x40000
        }

        public struct POINT
        {
            public int x;
            public int y;
        }

        public struct RECT
        {
            /// <summary>
            /// right and bottom lie just past the area, so width is right - left; for example, left
            /// 100 and right 740 give 640.
            /// </summary>
            public int left;
            public int top;
            public int right;
            public int bottom;
        }
    }
}
