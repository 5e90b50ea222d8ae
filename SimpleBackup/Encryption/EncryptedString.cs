using System.Security.Cryptography;
using System.Text;

namespace SimpleBackup.Encryption;

///	It sure is possible to encode passwords (and other strings) using the service provided by the system itself (e.g. DPAPI).
/// To specify, you can use system-wide or user-specific data protection. For additional security an optional entropy can be provided.
/// You can store the encoded byte array if you need it.
public class EncryptedString
{
	private readonly byte[] ciphertextBytes;
    private readonly byte[] entropyBytes;

    public string Plaintext //	To get it back you have to supply the entropy as well.
    {
		get
		{
			var passwordBytes = ProtectedData.Unprotect(ciphertextBytes, entropyBytes, DataProtectionScope.CurrentUser);
	        return Encoding.UTF8.GetString(passwordBytes);
        }
    }

    public string Ciphertext
    {
        get => Convert.ToHexString(ciphertextBytes) + ":" + Convert.ToHexString(entropyBytes);
    }

    public EncryptedString(byte[] ciphertextBytes, byte[] entropyBytes)
    {
        this.ciphertextBytes = ciphertextBytes;
        this.entropyBytes = entropyBytes;
    }

    public static EncryptedString FromPlaintext(string plaintext)
    {
        byte[] passwordBytes = Encoding.UTF8.GetBytes(plaintext);
        byte[] entropyBytes = RandomNumberGenerator.GetBytes(16);
		byte[] ciphertextBytes = ProtectedData.Protect(passwordBytes, entropyBytes, DataProtectionScope.CurrentUser);
        return new EncryptedString(ciphertextBytes, entropyBytes);
    }

    public static EncryptedString FromCiphertext(string ciphertext)
    {
        string[] parts = ciphertext.Split(':');
        if (parts.Length!=2)
        {
            throw new System.ArgumentException("ciphertext invalid, 'ciphertextBytesHex:entropyBytesHex' expected");
        }
        byte[] ciphertextBytes = Convert.FromHexString(parts[0]);
        byte[] entropyBytes = Convert.FromHexString(parts[1]);
        return new EncryptedString(ciphertextBytes, entropyBytes);
    }
}
