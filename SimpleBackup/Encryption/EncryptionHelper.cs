/*
 * Mounts an encrypted backup volume with VeraCrypt or TrueCrypt when the requested drive letter is
 * missing, and unmounts it later. MountOnDemand looks in the database for a known backup disk
 * whose serial number matches a connected hard disk. It takes the tool from that record and
 * resolves the volume path, either from EncryptedVolume or from the record. It mounts with a
 * password decrypted from the record or typed at the console. After a successful mount, a password
 * that could not be decrypted is protected and saved back. The tool object is kept so that
 * UnmountOnDemand can unmount the same drive.
 */
using SimpleBackup.Core;
using SimpleBackup.Data;
using SimpleBackup.IO;
using SimpleBackup.Util;
using System.Security.Cryptography;

namespace SimpleBackup.Encryption
{
    internal class EncryptionHelper
    {
        private readonly Database database;
        /// <summary>
        /// Set only by MountOnDemand when it actually starts a mount; while null, UnmountOnDemand
        /// does nothing.
        /// </summary>
        private IEncryption? encryption = null;
        private string? driveLetter = null;
        private static readonly Sofa.Log.ILogger log = Sofa.Log.LogManager.GetLogger((System.Reflection.MethodBase.GetCurrentMethod()?.DeclaringType?.FullName));

        public EncryptionHelper(Database database)
        {
            this.database = database;
        }


        public bool AutoDetectEncryptedVolume { get; set; }
        // EXAMPLE: \Device\Harddisk1\Partition1 or \Device\Harddisk0\Partition2\backups.hc, default: VeraCrypt. TrueCrypt is supported for legacy installations, but other tools are not supported at this time.

        public string? EncryptedVolume { get; set; }

        /// <summary>
        /// When neither a volume path nor auto-detection is configured, MountOnDemand returns at
        /// once.
        /// </summary>
        public bool UseEncryption { get => EncryptedVolume != null || AutoDetectEncryptedVolume; }
		
		private static bool DriveExists(string driveLetter) => Directory.Exists(driveLetter);

		internal void MountOnDemand(string driveLetter)
		{
			if(!UseEncryption)
				return;

			// One instance serves a single drive letter, because the stored tool object is bound
			// to the letter used for mounting.
			if(this.driveLetter != null && this.driveLetter != driveLetter)
			{
				throw new ArgumentException("Do not call MountOnDemand(driveLetter) of this instance with different drive letters");
			}
			this.driveLetter = driveLetter;
			
			if(DriveExists(driveLetter))
				return;

			// Drive does not exist - mount it on demand
			var backupHardDisk = CurrentBackupHardDisk;

			var encryptionToolName = backupHardDisk?.EncryptionTool;
			// Matching is case-insensitive, so "VeraCrypt" and "VERACRYPT" both work; a missing
			// disk record or an empty tool name falls back to VeraCrypt.
			var encryptionTool = (encryptionToolName?.ToLower() switch
				{
					"truecrypt" => EncryptionTool.TrueCrypt,
					"veracrypt" => EncryptionTool.VeraCrypt,
					"" or null => EncryptionTool.VeraCrypt, // default
					_ => throw new ArgumentException("Unknown encryption tool: " + encryptionToolName)
				});

			var volumeToMount = VolumeToMount;
			// With auto-detection, null means no connected disk matches a known record or the
			// record has no Volume.
			if (volumeToMount == null)
			{
				throw new VolumeNotFoundException("No volume found in database for the connected backup disk.");
			}

            log.Info($"{encryptionTool}: Mounting {volumeToMount} (serial number {backupHardDisk?.SerialNo}) as drive {driveLetter}");

            encryption = encryptionTool switch
			{
				EncryptionTool.TrueCrypt => new TrueCrypt(driveLetter) { Interactive = true, ForceUnmount = true, Password = GetPassword(backupHardDisk?.PasswordEncrypted) },
				EncryptionTool.VeraCrypt => new VeraCrypt(driveLetter) { Interactive = true, ForceUnmount = true, Password = GetPassword(backupHardDisk?.PasswordEncrypted) },
				_ => throw new ArgumentOutOfRangeException(nameof(encryptionTool)),
            };

            encryption.Mount(volumeToMount);

			// Success is judged only by the drive directory appearing after the tool has exited.
			if(!DriveExists(driveLetter))
			{
				throw new ArgumentException($"Could not mount {encryptionTool} volume ({volumeToMount}, {driveLetter.ToUpper()}:).");
			}

            // If the stored password is absent or cannot be decrypted by the current user, the
            // password the tool was given (possibly typed at the console) is saved with fresh
            // entropy, so the next mount needs no prompt.
            if (DecryptPassword(backupHardDisk?.PasswordEncrypted) == null && backupHardDisk is not null)
            {
                backupHardDisk.PasswordEncrypted = EncryptedString.FromPlaintext(encryption.Password!).Ciphertext;
                database.Update(backupHardDisk);
            }
        }

        private static string? GetPassword(String? passwordEncrypted)
        {
            var password = DecryptPassword(passwordEncrypted);
            // The console prompt appears only when no stored password could be decrypted.
            return password ?? ReadPasswordFromConsole();
        }

        private static string ReadPasswordFromConsole()
        {
            Console.Write("Password: ");
            return Console2.ReadLineAsterisk();
        }

        /// <summary>
        /// Returns null for no stored value or when unprotecting throws CryptographicException; a
        /// value without exactly one colon or with invalid hex throws from FromCiphertext and is
        /// not caught here.
        /// </summary>
        private static string? DecryptPassword(string? passwordEncrypted)
        {
            if (passwordEncrypted == null) return null;
            try
            {
                EncryptedString encryptedString = EncryptedString.FromCiphertext(passwordEncrypted);
                return encryptedString.Plaintext;
            }
			catch (CryptographicException)
			{
				return null;
			}
        }
		
		private BackupHardDisk? CurrentBackupHardDisk
        {
			// The first known disk, in database order, that has a connected counterpart wins;
			// connected disks are enumerated again for each record checked.
			get => database.KnownBackupHardDisks()
				.Where(backupHardDisk => HardDisks.Enumerate().Any(hardDisk => hardDisk.SerialNo == backupHardDisk.SerialNo)).FirstOrDefault();
		}

		private string? VolumeToMount
		{
			get => AutoDetectEncryptedVolume ? GetVolume(CurrentBackupHardDisk) : EncryptedVolume;
		}
		
		private static string? GetVolume(BackupHardDisk? backupHardDisk)
		{
			if(backupHardDisk == null || backupHardDisk.Volume == null)
				return null;

			var hardDisk = HardDisks.Enumerate().FirstOrDefault(hardDisk => hardDisk.SerialNo == backupHardDisk.SerialNo);
			if(hardDisk == null)
				return null;

			// A relative volume is prefixed with the current disk number, e.g. physical drive 2
			// and "Partition1" give \Device\Harddisk2\Partition1.
			if(backupHardDisk.Volume.ToLower().StartsWith("partition")) 
            {
                return $"\\Device\\Harddisk{hardDisk.PhysicalDriveNo}\\{backupHardDisk.Volume}";
			}

            // A full device path is rewritten to the disk's current number, e.g.
            // \Device\Harddisk1\Partition1\backups.hc becomes
            // \Device\Harddisk3\Partition1\backups.hc when the disk is drive 3; only one- or
            // two-digit numbers match.
            return System.Text.RegularExpressions.Regex.Replace(backupHardDisk.Volume, @"\\Device\\Harddisk(\d{1,2})\\Partition", $"\\Device\\Harddisk{hardDisk.PhysicalDriveNo}\\Partition");
        }


        internal void UnmountOnDemand()
        {
            encryption?.Unmount();
        }
    }
}
