/*
 * Describes a known backup disk by serial number, volume and optional encryption settings; Clone
 * makes a shallow copy.
 */
namespace SimpleBackup.Core
{
    class BackupHardDisk
    {
        public string SerialNo { get; set; } = default!;
        public string Volume { get; internal set; } = default!;
        public string? EncryptionTool { get; internal set; }
        public string? PasswordEncrypted { get; internal set; }
        
        public BackupHardDisk Clone() => (BackupHardDisk)this.MemberwiseClone();
    }    
}
