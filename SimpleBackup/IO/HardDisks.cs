/*
 * Queries WMI to describe each physical disk drive by model, interface type, serial number and
 * partitions, each partition with its drive letter and file system. Enumerate builds a
 * serial-number lookup from Win32_PhysicalMedia keyed by device ID. For each Win32_DiskDrive it
 * then parses the drive number from the DeviceID and resolves partitions through the
 * Win32_DiskDriveToDiskPartition and Win32_LogicalDiskToPartition association classes. Those
 * associations are matched by numbers parsed out of their reference strings. Each helper runs its
 * own WMI query, so one drive costs several queries.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Management;
using System.Text.RegularExpressions;

namespace SimpleBackup.IO
{
    public class HardDisks
    {
        /// <summary>
        /// Writes one console line per disk, using HardDisk.ToString.
        /// </summary>
        public static void Dump()
        {
            foreach (var hardDisk in Enumerate())
            {
                Console.WriteLine(hardDisk.ToString());
            }
        }

        /// <summary>
        /// Prints every property of every instance of the Win32_ class given, as name, value and
        /// WMI type, numbering entries from 1. wmiName is appended to the query text unchanged.
        /// </summary>
        private static void Dump(string wmiName)
        {
            Console.WriteLine("*** Win32_" + wmiName + " ***");

            var entryNo = 1;

            var managementObjects = new ManagementObjectSearcher("SELECT * FROM Win32_" + wmiName).Get().Cast<ManagementObject>();

            foreach (var managementObject in managementObjects)
            {
                Console.WriteLine($"--- Entry: {entryNo}");

                foreach (var property in managementObject.Properties)
                {
                    Console.WriteLine($"{property.Name}: {property.Value} ({property.Type})");
                }

                Console.WriteLine("--------------------------");

                entryNo++;
            }
        }

        /// <summary>
        /// Builds the serial-number map first, then one HardDisk per Win32_DiskDrive. ToDictionary
        /// throws if two Win32_PhysicalMedia entries share a Tag, and Tags are compared without
        /// regard to case.
        /// </summary>
        public static IEnumerable<HardDisk> Enumerate()
        {
            var partitionSearcher = new ManagementObjectSearcher("SELECT * FROM Win32_DiskPartition").Get().GetEnumerator();
            partitionSearcher.MoveNext();

            // Win32_PhysicalMedia.Tag is the DeviceID of the disk drive, e.g. \\.\PHYSICALDRIVE0
            var serialNos = new ManagementObjectSearcher("SELECT * FROM Win32_PhysicalMedia").Get().Cast<ManagementObject>()
                .ToDictionary(physicalMedia => physicalMedia["Tag"].ToString(), physicalMedia => physicalMedia["SerialNumber"]?.ToString().Trim(), StringComparer.OrdinalIgnoreCase);

            // ToArray forces evaluation, so all WMI lookups for every drive are done before
            // Enumerate returns.
            return new ManagementObjectSearcher("SELECT * FROM Win32_DiskDrive").Get().Cast<ManagementObject>()
                .Select(managementObject =>
                {
                    // A DeviceID of \\.\PHYSICALDRIVE0 gives 0, which then selects this drive's
                    // partition associations.
                    var physicalDriveNo = GetPhysicalDriveNo(managementObject["DeviceID"]);
                    var partitionNumbers = GetPartitionNumbers(physicalDriveNo);
                    var partitions = GetPartitions(physicalDriveNo);

                    // SerialNo is null when no Win32_PhysicalMedia Tag matches this DeviceID.
                    var hardDisk = new HardDisk
                    {
                        Model = managementObject["Model"].ToString().Trim(),
                        Type = managementObject["InterfaceType"].ToString().Trim(),
                        SerialNo = serialNos.TryGetValue(managementObject["DeviceID"].ToString(), out var serialNo) ? serialNo : null,
                        PhysicalDriveNo = physicalDriveNo,
                        PartitionNumbers = partitionNumbers,
                        Partitions = partitions,
                    };

                    partitionSearcher.MoveNext();

                    return hardDisk;
                }).ToArray();
        }

        /// <summary>
        /// Takes the one- or two-digit number after PHYSICALDRIVE, so \\.\PHYSICALDRIVE1 gives 1.
        /// With no match Groups[1].Value is empty and int.Parse throws FormatException.
        /// </summary>
        private static int GetPhysicalDriveNo(object property)
            => int.Parse(Regex.Match(property.ToString(), @"PHYSICALDRIVE(\d{1,2})").Groups[1].Value);

        /// <summary>
        /// Keeps associations whose Antecedent names this drive and reads the number after
        /// Partition #, so a Dependent ending in Disk #0, Partition #2 yields 2.
        /// </summary>
        private static int[] GetPartitionNumbers(int physicalDriveNo)
            => new ManagementObjectSearcher("SELECT * FROM Win32_DiskDriveToDiskPartition").Get().Cast<ManagementObject>()
                .Where(managementObject => GetPhysicalDriveNo(managementObject["Antecedent"]) == physicalDriveNo)
                .Select(managementObject => int.Parse(Regex.Match(managementObject["Dependent"].ToString(), @"Partition #(\d{1,2})").Groups[1].Value))
                .ToArray();

        /// <summary>
        /// Runs the same association query as GetPartitionNumbers but builds a Partition per match.
        /// The number comes from ToTuple, so a Dependent that doesn't parse produces a Partition
        /// numbered -1.
        /// </summary>
        private static Partition[] GetPartitions(int physicalDriveNo)
            => new ManagementObjectSearcher("SELECT * FROM Win32_DiskDriveToDiskPartition").Get().Cast<ManagementObject>()
                .Where(managementObject => GetPhysicalDriveNo(managementObject["Antecedent"]) == physicalDriveNo)
                .Select(managementObject => ToTuple(managementObject["Dependent"]).Item2)
                .Select(partitionNumber => GetPartition(physicalDriveNo, partitionNumber))
                .ToArray();

        /// <summary>
        /// Parses a reference such as Disk #0, Partition #1 into (0, 1). Unparsable text gives (-1,
        /// -1), which can never equal a drive number parsed from digits, so such entries never
        /// match in GetDriveLetter.
        /// </summary>
        private static (int, int) ToTuple(object property)
        {
            // Example: Win32_DiskPartition.DeviceID="Disk #0, Partition #1"
            var match = Regex.Match(property.ToString(), @"Disk #(\d{1,2}), Partition #(\d{1,2})");

            return match.Success
                ? (int.Parse(match.Groups[1].Value), int.Parse(match.Groups[2].Value))
                : (-1, -1);
        }

        /// <summary>
        /// Looks up the drive letter first and then its file system. Both are null when no logical
        /// disk is mapped to the partition, because a null letter matches no DeviceID.
        /// </summary>
        private static Partition GetPartition(int physicalDriveNo, int partitionNumber)
        {
            var driveLetter = GetDriveLetter(physicalDriveNo, partitionNumber);
            var fileSystem = GetFileSystem(driveLetter);

            return new Partition(physicalDriveNo, partitionNumber, driveLetter, fileSystem);
        }

        /// <summary>
        /// Compares Win32_LogicalDisk.DeviceID, such as C:, with the letter without regard to case.
        /// Returns null when nothing matches.
        /// </summary>
        private static string GetFileSystem(string driveLetter)
            => new ManagementObjectSearcher("SELECT * FROM Win32_LogicalDisk").Get().Cast<ManagementObject>()
                .Where(managementObject => string.Equals(managementObject["DeviceID"].ToString(), driveLetter, StringComparison.OrdinalIgnoreCase))
                .Select(managementObject => (string)managementObject["FileSystem"])
                .FirstOrDefault();

        /// <summary>
        /// Finds the logical disk mapped to exactly this drive and partition pair. FirstOrDefault
        /// yields null for a partition without a letter.
        /// </summary>
        private static string GetDriveLetter(int physicalDriveNo, int partitionNumber)
            => new ManagementObjectSearcher("SELECT * FROM Win32_LogicalDiskToPartition").Get().Cast<ManagementObject>()
                .Where(managementObject =>
                {
                    // Example: Win32_LogicalDiskToPartition.Antecedent=...\\ROOT\\CIMV2:Win32_DiskPartition.DeviceID="Disk #0, Partition #1"

                    var tuple = ToTuple(managementObject["Antecedent"]);

                    return tuple.Item1 == physicalDriveNo && tuple.Item2 == partitionNumber;
                })
                .Select(managementObject => ToDriveLetter(managementObject["Dependent"]))
                .FirstOrDefault();

        /// <summary>
        /// Returns the text between the quotes after DeviceID=, so
        /// ...Win32_LogicalDisk.DeviceID="C:" gives C:. Returns an empty string when there is no
        /// match.
        /// </summary>
        private static string ToDriveLetter(object property)
            => Regex.Match(property.ToString(), "DeviceID=\"(.*)\"").Groups[1].Value;
    }
}
