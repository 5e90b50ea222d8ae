/*
 * Lists every Win32_LogicalDisk as a LogicalDisk, trimming each value and filling in fixed markers
 * for missing ones. Dump prints the list to the console.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Management;

namespace SimpleBackup.IO
{
    public class LogicalDisks
    {
        public static IEnumerable<LogicalDisk> Enumerate()
        {
            // ToArray runs the query once, when Enumerate is called, rather than on each later
            // enumeration.
            return new ManagementObjectSearcher("SELECT * FROM Win32_LogicalDisk")
                .Get()
                .Cast<ManagementObject>()
                .Select(managementObject =>
                {
                    // DriveLetter stays null when DeviceID is absent. FileSystem, VolumeName and
                    // VolumeSerialNo fall back to ?, --- and 000, so when those values are missing
                    // ToString shows a marker instead of a blank.
                    var disk = new LogicalDisk
                    {
                        DriveLetter = managementObject["DeviceID"]?.ToString().Trim(),
                        FileSystem = managementObject["FileSystem"]?.ToString().Trim() ?? "?",
                        VolumeName = managementObject["VolumeName"]?.ToString().Trim() ?? "---",
                        VolumeSerialNo = managementObject["VolumeSerialNumber"]?.ToString().Trim() ?? "000",
                    };

                    return disk;
                })
                .ToArray();
        }

        public static void Dump()
        {
            foreach (var disk in Enumerate())
            {
                Console.WriteLine(disk.ToString());
            }
        }
    }
}
