using System;
using System.Security.Cryptography;
using System.Text;

/// <summary>
/// Rijndael with 128-bit blocks (AES, CBC, PKCS7) over text: what the chat puts in a message's extra
/// data is encrypted with the chat key and IV, and read back with them.
/// </summary>
public static class Cipher
{
	public const string DEFAULT_NETWORKHASH = "chat-extra-data-key-0123456789ab";
	public const string DEFAULT_IV_128_CHAT = "chat-extra-iv-16";

	static Aes Create(string key, string iv)
	{
		Aes aes = Aes.Create();
		aes.Mode = CipherMode.CBC;
		aes.Padding = PaddingMode.PKCS7;
		aes.Key = Encoding.UTF8.GetBytes(key);
		aes.IV = Encoding.UTF8.GetBytes(iv);
		return aes;
	}

	/// <summary>The text encrypted, as Base64.</summary>
	public static string EncryptRJ128(string key, string iv, string text)
	{
		using (Aes aes = Create(key, iv))
		{
			byte[] plain = Encoding.UTF8.GetBytes(text);
			return Convert.ToBase64String(aes.CreateEncryptor().TransformFinalBlock(plain, 0, plain.Length));
		}
	}

	/// <summary>The bytes of a Base64 text EncryptRJ128 made; throws when it is not one.</summary>
	public static byte[] DecryptRJ128Byte(string key, string iv, string text)
	{
		using (Aes aes = Create(key, iv))
		{
			byte[] data = Convert.FromBase64String(text);
			return aes.CreateDecryptor().TransformFinalBlock(data, 0, data.Length);
		}
	}
}
