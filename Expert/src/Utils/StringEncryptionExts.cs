/*
 * String extensions that encrypt with Windows DPAPI under the current user's scope and
 * Base64-encode the result, and reverse it; text is handled as UTF-16 bytes.
 */
using System;
using System.Security.Cryptography;
using System.Text;
using NLog;

namespace Expert.Utils;

public static class StringEncryptionExts
{
    /// <summary>
    /// Both methods pass these same bytes, so changing them makes previously stored values
    /// undecryptable.
    /// </summary>
    static readonly byte[] Entropy = Encoding.Unicode.GetBytes("<ENTROPY_PLACEHOLDER>");

    public static string Encrypt(this string input)
    {
        // Blank or whitespace input yields null instead of ciphertext.
        if (string.IsNullOrWhiteSpace(input))
            return null;
        var encryptedBytes = ProtectedData.Protect(Encoding.Unicode.GetBytes(input), Entropy, DataProtectionScope.CurrentUser);
        return Convert.ToBase64String(encryptedBytes);
    }

    public static string Decrypt(this string encryptedDataBase64)
    {
        if (string.IsNullOrWhiteSpace(encryptedDataBase64))
            return null;
        try
        {
            var encryptedBytes = Convert.FromBase64String(encryptedDataBase64);
            var decryptedBytes = ProtectedData.Unprotect(encryptedBytes, Entropy, DataProtectionScope.CurrentUser);
            return Encoding.Unicode.GetString(decryptedBytes);
        }
        catch (Exception ex)
        {
            Program.Log.Error(ex);
            return null;
        }
    }
}
