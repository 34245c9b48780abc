using UnityEngine;
using System;
using System.Security.Cryptography;
using System.Text;

/// <summary>
/// AES helpers for the pack data files: the key's UTF-8 bytes, ECB, PKCS7, Base64 text.
/// </summary>
public class GameSaveDataController : MonoBehaviour {

	public static string AESEncrypt(string text, string key)
	{
		byte[] data = Encoding.UTF8.GetBytes(text);
		return Convert.ToBase64String(createAes(key).CreateEncryptor().TransformFinalBlock(data, 0, data.Length));
	}

	public static string AESDecrypt(string text, string key)
	{
		byte[] data = Convert.FromBase64String(text);
		return Encoding.UTF8.GetString(createAes(key).CreateDecryptor().TransformFinalBlock(data, 0, data.Length));
	}

	private static Aes createAes(string key)
	{
		Aes aes = Aes.Create();
		aes.Key = Encoding.UTF8.GetBytes(key);
		aes.Mode = CipherMode.ECB;
		aes.Padding = PaddingMode.PKCS7;
		return aes;
	}
}
