using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;

/// <summary>
/// The save and table files' encoding: each byte is XORed with a keystream made from the key
/// string (SHA-256 of the key and a block counter). The same call both encrypts and decrypts,
/// so only the matching key gives the data back.
/// </summary>
public class CBitcryptor
{
	static byte[] Crypt(byte[] data, string strKey)
	{
		byte[] result = new byte[data.Length];
		byte[] keyBytes = Encoding.UTF8.GetBytes(strKey ?? string.Empty);
		byte[] input = new byte[keyBytes.Length + 4];
		Buffer.BlockCopy(keyBytes, 0, input, 0, keyBytes.Length);
		byte[] block = null;
		for (int i = 0; i < data.Length; ++i)
		{
			if (i % 32 == 0)
			{
				BitConverter.GetBytes(i / 32).CopyTo(input, keyBytes.Length);
				block = SHA256.HashData(input);
			}
			result[i] = (byte)(data[i] ^ block[i % 32]);
		}
		return result;
	}

	public static byte[] DecryptByteToByte(byte[] data, string strKey)
	{
		return Crypt(data, strKey);
	}

	public static byte[] DecryptFileToByte(string strPath, string strKey)
	{
		return Crypt(File.ReadAllBytes(strPath), strKey);
	}

	public static void EncryptByteToFile(byte[] data, string strPath, string strKey)
	{
		File.WriteAllBytes(strPath, Crypt(data, strKey));
	}
}
