/*
 * Applies one restrict statement to the set of backup copies of a source file. Each restriction
 * item first marks previous copies for deletion. Copies hard-linked to files that are not all
 * marked get an extra false mark, and only copies marked by every item are then deleted through
 * the IFileAccess. ApplyTo throws unless the statement is valid and its file name pattern matches
 * the source file name.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using SimpleBackup.FileFilter.RestrictionItems;
using SimpleBackup.IO;
using SimpleBackup.IO.FileDirect;
using Sofa.Log;

namespace SimpleBackup.FileFilter
{
    public class Restriction
    {
        private readonly RestrictionStatement statement;
        private readonly IFileAccess fileAccess;

        public string StatementString => statement.StatementString;
        private IEnumerable<RestrictionItem> RestrictionItems => statement.RestrictionItems;

        public Restriction(string statementString, IFileAccess fileAccess)
        {
            statement = new RestrictionStatement(statementString);
            this.fileAccess = fileAccess;
        }

        public override string ToString()
        {
            return statement.FileName + " /" + string.Join(" /", RestrictionItems);
        }

        /// <summary>
        /// An invalid statement matches no file name, whereas ApplyTo throws for it.
        /// </summary>
        public bool RefersTo(string sourceFileName) => statement.StatementValid && RefersToFileName(sourceFileName);

        private bool RefersToFileName(string sourceFileName) => 
            sourceFileName != null && sourceFileName.FileNameMatches(statement.FileName);

        public void ApplyTo(BackupFiles backupFiles)
        {
            if (!statement.StatementValid)
            {
                throw new ArgumentException("Cannot apply restriction because of invalid statement (" + 
                    StatementString + ").");
            }
            if (!RefersToFileName(backupFiles.SourceFileName))
            {
                throw new ArgumentException($"Cannot apply restriction because restriction does not refer to this file " +                  
                    $"('{statement.FileName}' does not match '{backupFiles.SourceFileName}').");
            }

            // Order matters here: the salvage step reads the marks set by the items, and the
            // deletion step reads both.
            MarkFilesToBeDeleted(backupFiles);
            SalvageHardLinkedFiles(backupFiles.PreviousBackupFiles);
            DeleteMarkedFiles(backupFiles.PreviousBackupFiles);
        }

        private static readonly ILogger log = LogManager.GetLogger(
            System.Reflection.MethodBase.GetCurrentMethod().DeclaringType.FullName);

        /// <summary>
        /// A previous copy gets a false ToBeDeleted entry under RestrictionHardLinked unless every
        /// file hard-linked to it is itself a previous copy marked by all items. Example: a copy
        /// whose link points to the current backup file matches no previous copy, so it gets the
        /// false entry. With no hard-linked files, All returns true and nothing is added.
        /// </summary>
        private static void SalvageHardLinkedFiles(IEnumerable<BackupFile> previousBackupFiles) {
            foreach (var backupFile in previousBackupFiles)
            {
                var hardLinkedFiles = backupFile.File.GetHardLinkedFiles();
                bool necessaryToDeleteAllHardLinkedFiles = hardLinkedFiles.All(@file =>
                {
                    var backupFile_ = previousBackupFiles.FirstOrDefault(backupFile => backupFile.File.EqualTo(@file));
                    return backupFile_?.ToBeDeletedByAllRestrictionItems ?? false;
                });
                if (!necessaryToDeleteAllHardLinkedFiles)
                {
                    backupFile.ToBeDeleted.Add(new RestrictionHardLinked(), false);
                }
            }
        }

        private void MarkFilesToBeDeleted(BackupFiles backupFiles)
        {
            foreach (var restrictionItem in RestrictionItems)
            {
                restrictionItem.MarkFilesToBeDeleted(backupFiles);
            }
        }

        private void DeleteMarkedFiles(IEnumerable<BackupFile> previousBackupFiles)
        {
            foreach (var backupFile in previousBackupFiles)
            {
                // Only previous copies are looked at, so the current backup file is never deleted
                // here.
                if (backupFile.ToBeDeletedByAllRestrictionItems)
                {
                    log.Debug("Due to restriction, delete old backup file: " + backupFile.File.FullName);
                    fileAccess.Delete(backupFile.File);
                }
            }
        }
    }
}
