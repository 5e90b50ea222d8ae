/*
 * Carries flags and settings for one backup run. Defaults: exceptions are not thrown, restrictions
 * are applied, no simulation and no start time. The start-time field is hidden in the debugger, so
 * only the property shows.
 */
using System;
using System.Diagnostics;

namespace SimpleBackup.Core
{
    public class BackupOptions
    {
        public bool ThrowExceptions { get; set; } = false;
        public bool ApplyRestrictions { get; set; } = true;
        public bool IgnoreFileListV1 { get; internal set; }
        public bool SetAccessRights { get; internal set; }
        public long StatisticsOnConsoleNoOfFiles { get; set; } = -1;
        public bool StatisticsOnConsoleKey { get; set; } = false;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private DateTime? startTime = null;
        public DateTime? StartTime { get => this.startTime; set => this.startTime = value; }
        public bool Simulate { get; set; }
    }
}
