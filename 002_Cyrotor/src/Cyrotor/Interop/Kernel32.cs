/*
 * Imports two kernel32 functions for loading a native library by path and finding an exported
 * function's address in it.
 */
namespace Cyrotor.Interop
{
    using System;
    using System.Runtime.InteropServices;

    public static class Kernel32
    {
        internal const string Dll = "kernel32";

        [DllImport("kernel32", EntryPoint="GetProcAddress")]
        public static extern IntPtr GetProcAddress(IntPtr module, string procName);

        /// <summary>
        /// The module handle returned here is what GetProcAddress takes as its first argument.
        /// </summary>
        [DllImport("kernel32", EntryPoint="LoadLibrary")]
        public static extern IntPtr LoadLibrary(string pathToDllFile);
    }
}
