/// <summary>
/// Encrypts and decrypts the values that SecurePlayerPrefs stores.
/// </summary>
public interface IEncryption
{
	string Encrypt(string plainText, string password);
	bool TryDecrypt(string cipherText, string password, out string plainText);
}
