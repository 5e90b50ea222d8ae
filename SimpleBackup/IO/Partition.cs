/*
 * Immutable record of one partition, holding its physical drive number and partition number plus
 * the drive letter and file system. Either of the last two is null when no logical disk is mapped
 * to the partition.
 */
namespace SimpleBackup.IO
{
    public class Partition
    {
        public int PhysicalDriveNo { get; }
        public int PartitionNo { get; }
        public string DriveLetter { get; }
        public string FileSystem { get; }

        public Partition(int physicalDriveNo, int partitionNumber, string driveLetter, string fileSystem)
        {
            PhysicalDriveNo = physicalDriveNo;
            PartitionNo = partitionNumber;
            DriveLetter = driveLetter;
            FileSystem = fileSystem;
        }

        public override string ToString() => $"Drive {PhysicalDriveNo}, Partition {PartitionNo} ({DriveLetter}, {FileSystem})";
    }
}
