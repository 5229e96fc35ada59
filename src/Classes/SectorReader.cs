using System;
using System.Runtime.InteropServices;
using System.Threading;

namespace FileRecovery.Classes
{
    /// <summary>
    /// Reads from a drive opened with FILE_FLAG_OVERLAPPED and FILE_FLAG_NO_BUFFERING: the offset goes
    /// into an OVERLAPPED structure, and whole sectors are read into a sector-aligned buffer.
    /// </summary>
    public static class SectorReader
    {
        private const int SectorSize = 4096;

        /// <summary>
        /// Returns bytesToRead bytes read at byte offset of the drive; what lies past its end reads as
        /// zeros.
        /// </summary>
        public static byte[] Read(IntPtr handle, long bytesToRead, long offset)
        {
            byte[] result = new byte[bytesToRead];
            long start = offset - offset % SectorSize;
            long length = (offset + bytesToRead - start + SectorSize - 1) / SectorSize * SectorSize;
            IntPtr memory = Marshal.AllocHGlobal((IntPtr)(length + SectorSize));
            try
            {
                IntPtr buffer = (IntPtr)(((long)memory + SectorSize - 1) / SectorSize * SectorSize);
                NativeOverlapped overlapped = new NativeOverlapped();
                overlapped.OffsetLow = (int)start;
                overlapped.OffsetHigh = (int)(start >> 32);
                uint read;
                if (!Windows32.ReadFile(handle, buffer, (uint)length, out read, ref overlapped))
                {
                    if (Marshal.GetLastWin32Error() != Windows32.ERROR_IO_PENDING
                        || !Windows32.GetOverlappedResult(handle, ref overlapped, out read, true))
                    {
                        read = 0;
                    }
                }
                long available = Math.Min(bytesToRead, read - (offset - start));
                if (available > 0)
                {
                    Marshal.Copy((IntPtr)((long)buffer + offset - start), result, 0, (int)available);
                }
            }
            finally
            {
                Marshal.FreeHGlobal(memory);
            }
            return result;
        }
    }
}
