/*
 * Maps one backup run to a flat set of named values and back. Four known fields are typed; every
 * other statistic goes into the Properties dictionary. CreateFrom(pairs) reads the pairs written
 * by ToKeyValuePairs. UpdateWith refills Properties from BackupStatistics, skipping properties
 * marked BackupRecordIgnore.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using ExcelLib.Core;
using SimpleBackup.Util;

namespace SimpleBackup.Core
{
    class BackupRecord : IComparable<BackupRecord>
    {
        public string? TargetVolumeLabel { get; set; }
        public DirectoryInfo SourceDirectory { get; internal set; } = default!;
        public DirectoryInfo TargetDirectory { get; internal set; } = default!;
        public DateTime? StartTime { get; internal set; }
        public Dictionary<string, object> Properties { get; internal set; } = new();

        internal Row? Row { get; set; }

        public object? GetPropertyValue(string propertyName)
        {
            return this.Properties.TryGetValue(propertyName, out object? value) ? value : null;
        }

        internal static BackupRecord CreateFrom(Backup backup)
        {
            return new BackupRecord()
            {                
                TargetVolumeLabel = backup.TargetVolumeLabel,
                SourceDirectory = backup.BackupLocation.Source,
                TargetDirectory = backup.BackupLocation.TargetBase!,
                StartTime = null                
            };
        }

        internal static BackupRecord CreateFrom(IEnumerable<KeyValuePair<string, object>> keyValuePairs)
        {
            BackupRecord backupRecord = new ();
            // Keys must be unique: a repeated key makes Add throw ArgumentException.
            SortedList<string, object> keyValuePairs_ = new ();

            foreach (var pair in keyValuePairs)
                keyValuePairs_.Add(pair.Key, pair.Value);

            AssignIfExists<string>((value) => backupRecord.TargetVolumeLabel = value, "TargetVolumeLabel");
            AssignIfExists<string>((value) => backupRecord.SourceDirectory = new DirectoryInfo(value), "SourceDirectory");
            AssignIfExists<string>((value) => backupRecord.TargetDirectory = new DirectoryInfo(value), "TargetDirectory");
            AssignIfExists<DateTime?>((value) => backupRecord.StartTime = value, "StartTime");

            // A value of the wrong type assigns default(T), i.e. null, instead of throwing; a
            // consumed key is removed so it does not reach Properties.
            void AssignIfExists<T>(Action<T?> assign, string propertyName)
            {
                if (keyValuePairs_.ContainsKey(propertyName))
                {                    
                    try
                    {
                        assign.Invoke((T)keyValuePairs_[propertyName]);
                    }
                    catch (InvalidCastException)
                    {
                        assign.Invoke(default(T));
                    }
                    keyValuePairs_.Remove(propertyName);
                }
            }

            // Any public property whose name is still among the keys is set directly; Properties
            // is skipped so it cannot be overwritten.
            foreach (var property in backupRecord.GetType().GetProperties(BindingFlags.Instance | BindingFlags.Public))
            {
                if (property.Name == "Properties") continue;

                if (keyValuePairs_.ContainsKey(property.Name))
                {
                    property.SetValue(backupRecord, keyValuePairs_[property.Name]);
                    keyValuePairs_.Remove(property.Name);
                }
            }

            // Every key not consumed above becomes an entry in Properties.
            foreach (var pair in keyValuePairs_)
                backupRecord.Properties.Add(pair.Key, pair.Value);               

            return backupRecord;
        }

        internal void UpdateWith(BackupStatistics statistics)
        {
            // Replaces the whole dictionary, so entries read earlier by CreateFrom are lost.
            this.Properties = statistics.GetPublicProperties().Where(HasNotBackupRecordIgnoreProperty).ToDictionary(statistics);
        }

        private bool HasNotBackupRecordIgnoreProperty(PropertyInfo property) => !Attribute.IsDefined(property, typeof(BackupRecordIgnoreAttribute));
        
        internal IEnumerable<KeyValuePair<string, object>> ToKeyValuePairs()
        {
            // Typed properties come first, then the Properties entries, the same split CreateFrom
            // expects.
            foreach (var property in this.GetType().GetProperties(BindingFlags.Instance | BindingFlags.Public))
            {
                if (property.Name == "Properties") continue;

                yield return new (property.Name, property.GetValue(this, null)!);
            }

            foreach (var property in this.Properties)
                yield return property;
        }

        public int CompareTo(BackupRecord? other)
        {
            // Orders by GetHashCode, which this class does not override, so the order comes from
            // object identity, not content.
            return this.GetHashCode().CompareTo(other!.GetHashCode());
        }

        public static BackupRecord CreateEmpty()
        {
            BackupRecord backupRecord = new ();
            // Fills Properties from a fresh statistics object, so every counter appears with value
            // zero.
            backupRecord.UpdateWith(new ());
            return backupRecord;
        }
    }
}
