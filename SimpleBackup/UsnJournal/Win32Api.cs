/*
 * Declares the kernel32 DeviceIoControl call and the request layout for reading the NTFS change
 * journal, plus helpers for unmanaged memory and the last Win32 error text.
 */
using System.Runtime.InteropServices;

namespace SimpleBackup.UsnJournal
{
    public static class Win32Api
    {
        public const uint FSCTL_READ_USN_JOURNAL = 0x000900bb;

        [DllImport("kernel32.dll", SetLastError = true)]
        public static extern bool DeviceIoControl(IntPtr hDevice, uint dwIoControlCode, IntPtr lpInBuffer, int nInBufferSize,
            IntPtr lpOutBuffer, int nOutBufferSize, out uint lpBytesReturned, IntPtr lpOverlapped);

        /// <summary>
        /// READ_USN_JOURNAL_DATA_V0
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        public struct READ_USN_JOURNAL_DATA
        {
            /// <summary>
            /// Sequential layout copies these fields in this order, so their order and sizes must
            /// match the native request.
            /// </summary>
            public long StartUsn;
            public uint ReasonMask;
            public uint ReturnOnlyOnClose;
            public ulong Timeout;
            public ulong bytesToWaitFor;
            public ulong UsnJournalId;
        }

        /// <summary>
        /// A USN_RECORD_V2 in an output buffer of <see cref="DeviceIoControl"/>.
        /// </summary>
        public class UsnEntry
        {
            public int RecordLength { get; }

            public UsnEntry(IntPtr usnRecordPtr)
            {
                // Reads only the record's leading 32-bit length, which is what lets a caller step
                // to the next record.
                RecordLength = Marshal.ReadInt32(usnRecordPtr);
            }
        }
    }

    public static class Types
    {
        /// <summary>
        /// Unmanaged memory, to be freed with <see cref="Marshal.FreeHGlobal"/>.
        /// </summary>
        public static IntPtr Alloc(int size) => Marshal.AllocHGlobal(size);
    }

    public static class NtfsUsnJournal
    {
        /// <summary>
        /// Must run right after the failing call, before another Win32 call replaces the last
        /// error.
        /// </summary>
        public static string GetLastErrorMsg() => new System.ComponentModel.Win32Exception(Marshal.GetLastWin32Error()).Message;
    }
}
