using UnityEngine;
using System;
using System.Security.Cryptography;
using System.Text;
using System.IO;

public class Encryption : MonoBehaviour
{
    public string k;		    // Private Key
    public int iv;				// Initialization vector length
    public int keySize;			// Key Size
    public CipherMode cipherMode;		// Cipher mode
    public PaddingMode paddingMode;	// Padding mode
    public static Encryption instance;	// Singleton pattern
    /// <summary>
    /// The static methods read every setting through instance, so they fail until this Awake has
    /// run.
    /// </summary>
    void Awake() {
		instance = this;
		DontDestroyOnLoad(gameObject);
    }

	public static string EncryptString(string plainText)
	{
		RijndaelManaged rijndaelCipher = new RijndaelManaged();
		
		// Set cipher mode (ECB, CBC, etc.)
		rijndaelCipher.Mode = instance.cipherMode;
		// Set padding mode (PKCS7, ANSIX923, etc.)
		rijndaelCipher.Padding = instance.paddingMode;
		
		// Set Customize key size
		rijndaelCipher.KeySize = instance.keySize;
		// Block size follows key size, so the generated IV is keySize/8 bytes, and iv must equal
		// that: 32 for a keySize of 256.
		rijndaelCipher.BlockSize = instance.keySize;
		
		// Set private key
		rijndaelCipher.Key = Encoding.UTF8.GetBytes(instance.k);
		
		// Initilize Vector
		rijndaelCipher.GenerateIV();
		MemoryStream msEncrypt = new MemoryStream();
		ICryptoTransform encryptor = rijndaelCipher.CreateEncryptor();
		CryptoStream csEncrypt = new CryptoStream(msEncrypt, encryptor, CryptoStreamMode.Write);
		
		// Encrypt current plain string
		byte[] toEncrypt = Encoding.UTF8.GetBytes(plainText);
		csEncrypt.Write(toEncrypt, 0, toEncrypt.Length);
		
		// Flushing before ToArray puts the padded final block into the buffer.
		csEncrypt.FlushFinalBlock();
		byte[] encrypted = msEncrypt.ToArray();
		
		msEncrypt.Close();
		csEncrypt.Close();
			
		// Prepend IV to data
		byte[] ivAndData = new byte[instance.iv + encrypted.Length];
		rijndaelCipher.IV.CopyTo(ivAndData, 0);
		encrypted.CopyTo(ivAndData, instance.iv);
		
		// The noise also covers the prepended IV, so decryption must remove the noise before
		// splitting the IV off.
		encrypted = AddNoise(ivAndData);
		
		return System.Convert.ToBase64String(encrypted, 0, encrypted.Length);
	}
	
	public static string DecryptString(string cipherText)
	{
		string plainText = string.Empty;

		Byte[] toDecryptArray = System.Convert.FromBase64String(cipherText);

		toDecryptArray = RemoveNoise(toDecryptArray);
		
		byte[] toBeDecrypt = new byte[toDecryptArray.Length - instance.iv];
		
		// Retrieve encrypted value and stored into "toBeDecrypt"
		System.Array.Copy(toDecryptArray, instance.iv, toBeDecrypt, 0, toBeDecrypt.Length);
		
		// Retrieve iv value and stored into "ivBytes"
		byte[] ivBytes = new byte[instance.iv];
		System.Array.Copy(toDecryptArray, ivBytes, instance.iv);
		
		RijndaelManaged rijndaelCipher = new RijndaelManaged();
		
		// Set cipher mode (ECB, CBC, etc.)
		rijndaelCipher.Mode = instance.cipherMode;
		// Set padding mode (PKCS7, ANSIX923, etc.)
		rijndaelCipher.Padding = instance.paddingMode;		
		
		// Set Customize key size
		rijndaelCipher.KeySize = instance.keySize;
		rijndaelCipher.BlockSize = instance.keySize;
		
		// Set private key
		rijndaelCipher.Key = Encoding.UTF8.GetBytes(instance.k);
		
		// Parse IV from sourceString
		rijndaelCipher.IV = ivBytes;
		
		// Start decrypting.
		MemoryStream memStream = new MemoryStream(toBeDecrypt);
		
		using (CryptoStream csDecrypt = new CryptoStream(memStream, rijndaelCipher.CreateDecryptor(rijndaelCipher.Key, rijndaelCipher.IV), CryptoStreamMode.Read)) {
			using (var reader = new StreamReader(csDecrypt)) {
				// Only the text before the first line break is returned.
				plainText = reader.ReadLine();
			}
		}
		
		return plainText;
	}
	
	static byte[] RemoveNoise(byte[] data)
	{
		string keyHash = Md5.Md5Sum(instance.k);
		int keyHashLength = keyHash.Length;
		byte[] result = new byte[data.Length];
		int length = data.Length;
		int i = 0;
		int keyHashIndex = 0;
		
		for (i = 0; i < length; i++, keyHashIndex++)
		{
			if (keyHashIndex >= keyHashLength)
				keyHashIndex = 0;
			// This is the inverse of AddNoise: 91 minus 97 is -6, and adding 256 restores 250.
			int tmp = data[i] - keyHash[keyHashIndex];
			if (tmp < 0) {
				tmp += 256;
			}
			result[i] = (byte)tmp;
		}
		
		return result;
	}
	
	static byte[] AddNoise(byte[] data){
		string keyHash = Md5.Md5Sum(instance.k);
		int keyHashLength = keyHash.Length;
		byte[] result = new byte[data.Length];
		int length = data.Length;
		int i = 0;
		int keyHashIndex = 0;
		
		for (i = 0; i < length; i++, keyHashIndex++)
		{
			if (keyHashIndex >= keyHashLength)
				keyHashIndex = 0;
			// Adds the code of one hex digest character to each byte and wraps: 250 plus 'a' (97)
			// gives 91.
			result[i] = (byte)((data[i] + keyHash[keyHashIndex]) % 256);
		}
		
		return result;
	}
}
