/*
 * Describes one physical disk and its partitions, formatted as one line.
 */
namespace SimpleBackup.IO
{
    public class HardDisk
    {
        public string Model { get; set; }
        public string Type { get; set; }
        public string SerialNo { get; set; }
        public int PhysicalDriveNo { get; set; }
        public int[] PartitionNumbers { get; set; } = new int[0];
        /// <summary>
        /// Starts empty, so ToString lists no partitions instead of failing when none were set.
        /// </summary>
        public Partition[] Partitions { get; set; } = new Partition[0];

        public override string ToString() => $"{Model}, {Type}, serial number {SerialNo}, drive {PhysicalDriveNo}: {string.Join(", ", Partitions.Select(partition => partition.ToString()))}";
    }
}
