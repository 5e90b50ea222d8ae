/*
 * Marks BackupStatistics properties that UpdateWith leaves out of a BackupRecord.
 */
using System;

namespace SimpleBackup.Core
{
    class BackupRecordIgnoreAttribute : Attribute
    {
        public BackupRecordIgnoreAttribute()
        { 
        }
    }
}
