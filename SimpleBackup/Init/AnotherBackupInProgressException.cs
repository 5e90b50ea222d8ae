/*
 * Signals that an overlapping backup cycle is already running. It is an InvalidOperationException
 * subtype.
 */
using System;

namespace SimpleBackup.Init
{
    public class AnotherBackupInProgressException : InvalidOperationException
    {
        public AnotherBackupInProgressException(string message) : base(message)
        {
        }
    }
}
