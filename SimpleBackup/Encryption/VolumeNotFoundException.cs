/*
 * ArgumentException subtype for a volume to mount that cannot be resolved.
 */
namespace SimpleBackup.Encryption;

class VolumeNotFoundException : ArgumentException
{
    public VolumeNotFoundException(string message) : base(message) { }
}
