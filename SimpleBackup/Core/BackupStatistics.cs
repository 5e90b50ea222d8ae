/*
 * Accumulates counters for one backup run as the file writer and the directory walk report events.
 * Most values are serialized to JSON through explicit JsonProperty marks, and BackupRecordIgnore
 * keeps some of them out of BackupRecord. Duration and throughput come from StartTime and
 * StopTime.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using Newtonsoft.Json;
using SimpleBackup.Crawler;

namespace SimpleBackup.Core
{
    public class BackupStatistics
    {
        public TimeSpan Duration
        {
            get
            {
                // Without a start time the duration is zero.
                if (this.StartTime == null) return TimeSpan.Zero;

                // A run still in progress is measured up to now; otherwise start 10:00 and stop
                // 10:05 give five minutes.
                if (this.StopTime == null)
                    return (DateTime.Now - this.StartTime) ?? TimeSpan.Zero;
                else
                    return (this.StopTime - this.StartTime) ?? TimeSpan.Zero;
            }
        }
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private DateTime? startTime = null;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private DateTime? stopTime = null;

        [JsonProperty]
        public DateTime? StartTime { get => this.startTime; set => this.startTime = value; }
        [JsonProperty, BackupRecordIgnore]
        public DateTime? StopTime { get => this.stopTime; set => this.stopTime = value; }
        [JsonProperty]
        public long NoOfFiles { get; private set; } = 0;
        [JsonProperty, BackupRecordIgnore]
        public long NoOfFilesEstimated { get; set; } = 0;
        [JsonProperty]
        public long BytesBackedUp { get; private set; } = 0;
        [JsonProperty, BackupRecordIgnore]
        public long BytesBackedUpEstimated { get; set; } = 0;
        [JsonProperty]
        public long NoOfUsedDirectories { get; private set; } = 0;
        /// <summary>
        /// Lower-cased target directory paths, used to count each directory once regardless of
        /// case.
        /// </summary>
        [JsonIgnore]
        private readonly List<string> passedDirectories = new ();
        [JsonProperty]
        public long NoOfDirectories { get; private set; } = 0;
        [JsonProperty]
        public long NoOfExcludedDirectories { get; private set; } = 0;
        [JsonProperty]
        public long NoOfNewFiles { get; private set; } = 0;
        [JsonProperty]
        public long NewBytesBackedUp { get; private set; } = 0;
        [JsonProperty]
        public long NoOfRestrictedFiles { get; private set; } = 0;
        [JsonProperty]
        public long NoOfErrors { get; private set; } = 0;
        private readonly List<ExceptionEventArgs> errors = new ();
        [JsonIgnore, BackupRecordIgnore]
        public IEnumerable<ExceptionEventArgs> Errors { get => this.errors; }    
        [JsonProperty, BackupRecordIgnore]
        public string? LastSourceFileBackedUp { get; private set; }
        [JsonIgnore]
        public string? Simulation { get; set; } = null;
        [JsonIgnore, BackupRecordIgnore]
        public BackupLocation BackupLocation { get; set; } = default!;

        public void BackedUp(WriteFileResult writeFileResult)
        {
            // Counts every reported write. Only CopiedNew writes also add to the new-file and
            // new-byte totals.
            long fileLength = writeFileResult.SourceFile.FileLength;            
            var targetFile = writeFileResult.TargetFile.FileInfo;
            var state = writeFileResult.State;

            this.NoOfFiles++;
            this.BytesBackedUp += fileLength;
            // A linear search through the list, so NoOfUsedDirectories counts distinct target
            // directories.
            if (!this.passedDirectories.Contains(targetFile.Directory!.FullName.ToLower()))
            {
                this.passedDirectories.Add(targetFile.Directory.FullName.ToLower());
                this.NoOfUsedDirectories++;
            }
            if (state ==  WriteFileResult.BackupState.CopiedNew)
            {
                this.NoOfNewFiles++;
                this.NewBytesBackedUp += fileLength;
            }

            // Records the source path, not the target path.
            this.LastSourceFileBackedUp = writeFileResult.SourceFile.FileInfo.FullName;
        }

        public void DirectoryFound()
        {
            this.NoOfDirectories++;
        }
        public void ExcludedDirectoryFound()
        {
            this.NoOfExcludedDirectories++;
        }
        public void Restricted()
        {
            this.NoOfRestrictedFiles++;
        }
        public void Error(ExceptionEventArgs exceptionEventArgs)
        {
            this.NoOfErrors++;
            this.errors.Add(exceptionEventArgs);
        }
        public override string ToString()
        {
            // E.g. 1,000,000 bytes in 4 seconds gives ", 250,000 bytes/s". With a zero Duration
            // the double division gives NaN or infinity and does not throw.
            return JsonConvert.SerializeObject(this) + String.Format(", {0:n0} bytes/s", this.BytesBackedUp/this.Duration.TotalSeconds);
        }
    }
}
