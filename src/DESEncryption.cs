/*
 * Encrypts strings with DES under an 8-byte key derived from a password by Rfc2898DeriveBytes,
 * using a fresh random IV as the salt. The output is Base64 of the 8-byte IV followed by the
 * ciphertext. TryDecrypt reads the IV back, derives the same key and decrypts, returning false
 * with an empty string on any failure instead of throwing.
 */
using System;
using System.IO;
using System.Text;
using System.Security.Cryptography;

public class DESEncryption : IEncryption
{
    /// <summary>
    /// Both methods must use the same count, or keys derived for decryption will not match.
    /// </summary>
    private const int Iterations = 1000;

    public string Encrypt(string plainText, string password)
    {
        if (plainText == null)
        {
            throw new ArgumentNullException("plainText");
        }

        if (string.IsNullOrEmpty(password))
        {
            throw new ArgumentNullException("password");
        }

        var crypto = new DESCryptoServiceProvider();
        // The IV also serves as the salt, so the same text and password give different output on
        // each call.
        crypto.GenerateIV();

        var rfc = new Rfc2898DeriveBytes(password, crypto.IV, Iterations);
        byte[] key = rfc.GetBytes(8);

        using (MemoryStream memoryStream = new MemoryStream())
        {
            using (CryptoStream cryptoStream = new CryptoStream(memoryStream, crypto.CreateEncryptor(key, crypto.IV), CryptoStreamMode.Write))
            {
                // Written straight to memoryStream, bypassing the encryptor, so the IV sits
                // unencrypted at the front where TryDecrypt expects it.
                memoryStream.Write(crypto.IV, 0, crypto.IV.Length);
                byte[] plainBytes = Encoding.UTF8.GetBytes(plainText);
                cryptoStream.Write(plainBytes, 0, plainBytes.Length);
                // Pads and writes the last block before ToArray. Example: 5 UTF-8 bytes pad to one
                // 8-byte block, plus the 8-byte IV, giving 16 bytes and 24 Base64 characters.
                cryptoStream.FlushFinalBlock();

                return Convert.ToBase64String(memoryStream.ToArray());
            }
        }
    }

    public bool TryDecrypt(string cipherText, string password, out string plainText)
    {
        if (string.IsNullOrEmpty(cipherText) || string.IsNullOrEmpty(password))
        {
            plainText = string.Empty;
            return false;
        }

        try
        {
            byte[] cipherBytes = Convert.FromBase64String(cipherText);
            using (MemoryStream stream = new MemoryStream(cipherBytes))
            {
                var crypto = new DESCryptoServiceProvider();
                var iv = new byte[8];
                // This leaves the stream positioned at the ciphertext for the CryptoStream.
                stream.Read(iv, 0, iv.Length);

                var rfc = new Rfc2898DeriveBytes(password, iv, Iterations);
                byte[] key = rfc.GetBytes(8);

                using (CryptoStream cryptoStream = new CryptoStream(stream, crypto.CreateDecryptor(key, iv), CryptoStreamMode.Read))
                {
                    using (StreamReader reader = new StreamReader(cryptoStream))
                    {
                        plainText = reader.ReadToEnd();
                        return true;
                    }
                }
            }
        }
        catch (Exception e)
        {
            Console.WriteLine(e);
            plainText = string.Empty;
            return false;
        }
    }
}
