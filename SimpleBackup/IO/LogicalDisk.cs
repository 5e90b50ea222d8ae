/*
 * Holds one Win32_LogicalDisk entry's values as text, settable only inside the assembly. ToString
 * shows volume name, serial, letter and file system.
 */
using System.Management;

namespace SimpleBackup.IO
{
    public class LogicalDisk
    {
        public string DriveLetter { get; internal set; }
        public string FileSystem { get; internal set; }
        public string VolumeName { get; internal set; }
        public string VolumeSerialNo { get; internal set; }

        public override string ToString() => $"{VolumeName}, {VolumeSerialNo} ({DriveLetter}, {FileSystem})";
    }
}
