/*
 * Reads batches of NTFS change journal records through DeviceIoControl with
 * FSCTL_READ_USN_JOURNAL, for a volume handle and journal ID supplied by the caller. Two unmanaged
 * buffers, one for the request and one for the output, are allocated once per instance and reused
 * by every ReadUsnJournal call until Dispose frees them. Each result carries the records read and
 * the USN to pass as startUsn on the next call.
 */
using System.Runtime.InteropServices;
using Microsoft.Win32.SafeHandles;

namespace SimpleBackup.UsnJournal
{
    /// <summary>
    /// Handles low-level IO communication with the USN Journal 
    /// </summary>
    public class DeviceIo : IDisposable
    {
        public class ReadUsnJournalResult
        {
            public IEnumerable<Win32Api.UsnEntry> UsnEntries { get; }
            public long NextUsn { get; }

            public ReadUsnJournalResult(IEnumerable<Win32Api.UsnEntry> usnEntries, long nextUsn)
            {
                UsnEntries = usnEntries;
                NextUsn = nextUsn;
            }
        }

        /// <summary>
        /// The caller owns this handle; Dispose does not close it.
        /// </summary>
        private readonly IntPtr usnJournalRootHandle;
        private readonly ulong usnJournalID;

        private readonly int bufferSize; // this buffer is for DeviceIoControl output data
        // The buffer is allocated only once and reused over and over
        private readonly IntPtr dataBuffer;

        private readonly int readUsnJournalDataSize;
        private readonly IntPtr readUsnJournalDataBuffer;

        public DeviceIo(IntPtr usnJournalRootHandle, ulong usnJournalId)
        {
            this.usnJournalRootHandle = usnJournalRootHandle;
            usnJournalID = usnJournalId;

            // 128 KiB of output space, so one call returns only as many records as fit.
            bufferSize = 128 * 1024;
            dataBuffer = Types.Alloc(bufferSize);

            readUsnJournalDataSize = Marshal.SizeOf(new Win32Api.READ_USN_JOURNAL_DATA());
            readUsnJournalDataBuffer = Types.Alloc(readUsnJournalDataSize);
        }

        public ReadUsnJournalResult ReadUsnJournal(long startUsn, uint reasonMask)
        {
            var readUsnJournalData = new Win32Api.READ_USN_JOURNAL_DATA
            {
                StartUsn = startUsn,
                ReasonMask = reasonMask,
                ReturnOnlyOnClose = 0,
                bytesToWaitFor = 0,
                UsnJournalId = usnJournalID
            };
            // Copies the request into the unmanaged buffer; true frees what the previous copy held
            // before overwriting it.
            Marshal.StructureToPtr(readUsnJournalData, readUsnJournalDataBuffer, true);

            bool success = Win32Api.DeviceIoControl(usnJournalRootHandle, Win32Api.FSCTL_READ_USN_JOURNAL, readUsnJournalDataBuffer,
                    readUsnJournalDataSize, dataBuffer, bufferSize, out uint outBytesReturned, IntPtr.Zero);

            // The first 8 bytes is always the start USN for the next query
            if (success)
            {
                long nextUsn = Marshal.ReadInt64(dataBuffer, 0);
                // ToArray walks the records now, while dataBuffer still holds this call's output;
                // a lazy walk would read whatever a later call wrote there.
                return new ReadUsnJournalResult(ReadUsnJournal_(outBytesReturned).ToArray(), nextUsn);
            }
            else
            {
                throw new IOException(NtfsUsnJournal.GetLastErrorMsg());
            }
        }

        private IEnumerable<Win32Api.UsnEntry> ReadUsnJournal_(uint outBytesReturned)
        {
            var usnRecordPtr = new IntPtr(dataBuffer.ToInt64() + sizeof(ulong)); // dataBuffer + Marshal.SizeOf(long)

            // outBytesReturned includes the 8-byte header. Each record's RecordLength advances the
            // pointer to the next record and is subtracted, and the walk stops once 60 bytes or
            // fewer remain.
            while (outBytesReturned > 60)
            {
                var usnEntry = new Win32Api.UsnEntry(usnRecordPtr);
                yield return usnEntry;

                usnRecordPtr = new IntPtr(usnRecordPtr.ToInt64() + usnEntry.RecordLength);
                outBytesReturned -= (uint)usnEntry.RecordLength;
            }
        }

        /// <summary>
        /// Frees both buffers, so no ReadUsnJournal call may follow Dispose.
        /// </summary>
        public void Dispose()
        {
            Marshal.FreeHGlobal(readUsnJournalDataBuffer);
            Marshal.FreeHGlobal(dataBuffer);
        }
    }
}
