using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;

/// <summary>
/// The account file's and saved strings' encoding: AES-256 (CBC, PKCS7) with the key made from
/// the caller's key string by SHA-256 and a fresh random IV written before the data. A wrong key
/// fails to decrypt (throws).
/// </summary>
public class CEncryptor
{
	static Aes Create(string strKey)
	{
		Aes aes = Aes.Create();
		aes.Key = SHA256.HashData(Encoding.UTF8.GetBytes(strKey ?? string.Empty));
		return aes;
	}

	static byte[] Encrypt(byte[] data, string strKey)
	{
		using (Aes aes = Create(strKey))
		{
			aes.GenerateIV();
			byte[] body = aes.EncryptCbc(data, aes.IV);
			byte[] result = new byte[aes.IV.Length + body.Length];
			Buffer.BlockCopy(aes.IV, 0, result, 0, aes.IV.Length);
			Buffer.BlockCopy(body, 0, result, aes.IV.Length, body.Length);
			return result;
		}
	}

	public static byte[] DecryptByteToByte(byte[] data, string strKey)
	{
		using (Aes aes = Create(strKey))
		{
			if (data.Length < 16)
				throw new CryptographicException("data too short");
			byte[] iv = new byte[16];
			Buffer.BlockCopy(data, 0, iv, 0, 16);
			return aes.DecryptCbc(new ReadOnlySpan<byte>(data, 16, data.Length - 16), iv);
		}
	}

	public static byte[] DecryptFileToByte(string strPath, string strKey)
	{
		return DecryptByteToByte(File.ReadAllBytes(strPath), strKey);
	}

	public static void EncryptByteToFile(byte[] data, string strPath, string strKey)
	{
		File.WriteAllBytes(strPath, Encrypt(data, strKey));
	}

	public static string EncryptStringToString(string strText, string strKey)
	{
		return Convert.ToBase64String(Encrypt(Encoding.UTF8.GetBytes(strText ?? string.Empty), strKey));
	}

	public static string DecryptStringToString(string strText, string strKey)
	{
		return Encoding.UTF8.GetString(DecryptByteToByte(Convert.FromBase64String(strText), strKey));
	}
}
