/*
 * Volume encryption tools that can be chosen, each named by an enum value.
 */
namespace SimpleBackup.Encryption
{
    public enum EncryptionTool { TrueCrypt, VeraCrypt }
}
