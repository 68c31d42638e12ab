/*
 * Stores strings in PlayerPrefs under MD5-hashed keys, with values encrypted by DESEncryption
 * under a caller-supplied password. Every method hashes the key the same way, so HasKey and both
 * GetString overloads find what SetString wrote.
 */
using UnityEngine;
using System.Linq;
using System.Text;
using System.Security.Cryptography;

public static class SecurePlayerPrefs
{
    public static void SetString(string key, string value, string password)
    {
        DESEncryption crypt = new DESEncryption();
        string newKey = GenerateMD5(key);
        // A null value or empty password throws here and stores nothing.
        string newValue = crypt.Encrypt(value, password);
        PlayerPrefs.SetString(newKey, newValue);
    }

    public static string GetString(string key, string password)
    {
        string newKey = GenerateMD5(key);

        if (PlayerPrefs.HasKey(newKey))
        {
            DESEncryption crypt = new DESEncryption();
            string cryptedPassword = PlayerPrefs.GetString(newKey);
            string originalPassword;
            // The success flag is ignored, so a wrong password or corrupt value returns an empty
            // string, the same as a missing key.
            crypt.TryDecrypt(cryptedPassword, password, out originalPassword);
            return originalPassword;
        }

        return string.Empty;
    }

    public static string GetString(string key, string defaultValue, string password)
    {
        // defaultValue is returned only when the key is absent; a stored value that cannot be
        // decrypted still yields an empty string.
        if (SecurePlayerPrefs.HasKey(key))
        {
            return SecurePlayerPrefs.GetString(key, password);
        }

        return defaultValue;
    }

    public static bool HasKey(string key)
    {
        string newKey = GenerateMD5(key);
        bool hasKey = PlayerPrefs.HasKey(newKey);
        return hasKey;
    }

    private static string GenerateMD5(string text)
    {
        var md5 = MD5.Create();
        byte[] bytes = Encoding.UTF8.GetBytes(text);
        byte[] hash = md5.ComputeHash(bytes);
        StringBuilder sb = new StringBuilder();

        for (int i = 0; i < hash.Length; i++)
        {
            // "X2" gives two uppercase hex digits per byte, so the 16-byte hash becomes a
            // 32-character key.
            sb.Append(hash[i].ToString("X2"));
        }

        return sb.ToString();
    }
}
