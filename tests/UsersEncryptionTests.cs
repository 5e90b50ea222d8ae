/*
 * Checks three things: how user credentials are parsed from strings and command-line options, that
 * EncryptedString round-trips its text and rejects malformed ciphertext, and how FuncTry retries
 * calls that throw.
 */
using System.Security.Cryptography;
using SimpleBackup.Encryption;
using SimpleBackup.Init;
using SimpleBackup.Users;
using SimpleBackup.Util;

namespace SimpleBackup.Tests;

public class UsersEncryptionTests
{
    [Fact]
    public void UserCredentialsFromOptions()
    {
        // Only the first colon separates user from password, so "se:cret" survives; with no
        // backslash, the domain falls back to the machine name.
        var withDomain = UserCredentials2.From(@"office\backup:se:cret");
        Assert.Equal(("office", "backup", "se:cret"), (withDomain.Domain, withDomain.UserName, withDomain.Password));
        var withoutDomain = UserCredentials2.From("backup:pw");
        Assert.Equal((Environment.MachineName, "backup", "pw"), (withoutDomain.Domain, withoutDomain.UserName, withoutDomain.Password));

        var options = new CommandLineBackupOptions(new[] { "-s", "a", "-t", "b", "-u", @"office\backup", "--pass", "a:b" });
        Assert.Equal(("office", "backup", "a:b"), (options.UserCredentials!.Domain, options.UserCredentials.UserName, options.UserCredentials.Password));
        // The rights check is on by default and is turned off only by --no-rights-check.
        Assert.True(options.CheckFileAccessRights);
        Assert.False(new CommandLineBackupOptions(new[] { "-s", "a", "-t", "b", "-u", "x:y", "--no-rights-check" }).CheckFileAccessRights);
    }

    [Fact]
    public void EncryptedStringRoundTripAndBadCiphertext()
    {
        var encrypted = EncryptedString.FromPlaintext("päss:word");
        // Ciphertext is upper-case hex, a colon, then exactly 32 hex digits.
        Assert.Matches("^[0-9A-F]+:[0-9A-F]{32}$", encrypted.Ciphertext);
        Assert.Equal("päss:word", EncryptedString.FromCiphertext(encrypted.Ciphertext).Plaintext);

        // Without a colon the input is rejected with ArgumentException, and non-hex parts give
        // FormatException. Altering the first part while keeping the second makes decryption
        // throw.
        Assert.Throws<ArgumentException>(() => EncryptedString.FromCiphertext("ABCD"));
        Assert.Throws<FormatException>(() => EncryptedString.FromCiphertext("ABC:DEF"));
        Assert.ThrowsAny<CryptographicException>(() => EncryptedString.FromCiphertext("00112233:" + encrypted.Ciphertext.Split(':')[1]).Plaintext);
    }

    [Fact]
    public void FuncTryRetriesAcceptedExceptionsOnly()
    {
        int calls = 0, exceptionActions = 0;
        // With 2 retries, calls 1 and 2 throw and call 3 returns 3, so the count means extra
        // attempts after the first.
        Assert.Equal(3, FuncTry.Run(() => ++calls < 3 ? throw new IOException() : calls, 2, typeof(IOException)));

        calls = 0;
        // After 3 failing attempts, the last exception escapes; the exception action ran only for
        // the 2 retried failures.
        Assert.Throws<IOException>(() => FuncTry.Run(() => { calls++; throw new IOException(); }, () => exceptionActions++, 2, typeof(IOException)));
        Assert.Equal((3, 2), (calls, exceptionActions));

        calls = 0;
        // An exception type not in the accepted list propagates after the first call, with no
        // retry.
        Assert.Throws<ArgumentException>(() => FuncTry.Run<int>(() => { calls++; throw new ArgumentException(); }, 5, typeof(IOException)));
        Assert.Equal(1, calls);
    }
}
