/*
 * Declares the kernel32 P/Invoke signatures and the error code needed for overlapped raw reads of
 * a drive.
 */
using System;
using System.Runtime.InteropServices;
using System.Threading;

namespace FileRecovery.Classes
{
    /// <summary>
    /// The kernel32 functions that open a drive and read its sectors.
    /// </summary>
    public static class Windows32
    {
        /// <summary>
        /// This is the Win32 error code ReadFile leaves when an overlapped read is still running.
        /// SectorReader checks for it before waiting.
        /// </summary>
        public const int ERROR_IO_PENDING = 997;

        /// <summary>
        /// SetLastError = true lets callers read the failure code through
        /// Marshal.GetLastWin32Error.
        /// </summary>
        [DllImport("kernel32.dll", SetLastError = true, CharSet = CharSet.Auto)]
        public static extern IntPtr CreateFile(string lpFileName, uint dwDesiredAccess, uint dwShareMode, IntPtr lpSecurityAttributes, uint dwCreationDisposition, uint dwFlagsAndAttributes, IntPtr hTemplateFile);

        [DllImport("kernel32.dll", SetLastError = true)]
        public static extern bool ReadFile(IntPtr hFile, IntPtr lpBuffer, uint nNumberOfBytesToRead, out uint lpNumberOfBytesRead, ref NativeOverlapped lpOverlapped);

        /// <summary>
        /// With bWait set to true, the call blocks until the overlapped operation has finished.
        /// </summary>
        [DllImport("kernel32.dll", SetLastError = true)]
        public static extern bool GetOverlappedResult(IntPtr hFile, ref NativeOverlapped lpOverlapped, out uint lpNumberOfBytesTransferred, bool bWait);
    }
}
