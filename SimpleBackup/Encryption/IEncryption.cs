/*
 * Mounts an encrypted volume and later unmounts it, exposing the drive letter plus password,
 * timeout, interactive and force-unmount settings.
 */
namespace SimpleBackup.Encryption
{
    public interface IEncryption
    {
        string DriveLetter { get; }
        int ExitTimeoutMs { get; set; }
        bool Interactive { get; set; }
        bool ForceUnmount { get; set; }
        string Password { get; set; }

        void Mount(string volume);
        void Unmount();
    }
}
