using UnityEngine;
using System;
using System.Security.Cryptography;
using System.Text;
using System.IO;

public class Encryption : MonoBehaviour
{
    public string k;		    // Private Key
    public int iv;				// Intialization Vector
    public int keySize;			// Key Size
    public CipherMode cipherMode;		// Cipher mode
    public PaddingMode paddingMode;	// Padding mode
    public static Encryption instance;	// Singleton pattern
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
		rijndaelCipher.BlockSize = instance.keySize;
		
		// Set private key
		rijndaelCipher.Key = ASCIIEncoding.UTF8.GetBytes(instance.k);
		
		// Initilize Vector
		rijndaelCipher.GenerateIV();
		MemoryStream msEncrypt = new MemoryStream();
		ICryptoTransform encryptor = rijndaelCipher.CreateEncryptor();
		CryptoStream csEncrypt = new CryptoStream(msEncrypt, encryptor, CryptoStreamMode.Write);
		
		// Encrypt current plain string
		byte[] toEncrypt = ASCIIEncoding.UTF8.GetBytes(plainText);
		csEncrypt.Write(toEncrypt, 0, toEncrypt.Length);
		
		csEncrypt.FlushFinalBlock();
		byte[] encrypted = msEncrypt.ToArray();
		
		msEncrypt.Close();
		csEncrypt.Close();
			
		// Prepend IV to data
		byte[] tmp = new byte[instance.iv + encrypted.Length];
		rijndaelCipher.IV.CopyTo(tmp, 0);
		encrypted.CopyTo(tmp, instance.iv);
		
		encrypted = AddNoise(tmp);
		
		string EncryptedString = System.Convert.ToBase64String(encrypted, 0, encrypted.Length);
		
		return EncryptedString;
	}
	
	public static string DecryptString(string cipherText)
	{
		string cipherString = string.Empty;

		Byte[] toDecryptArray = System.Convert.FromBase64String(cipherText);

		toDecryptArray = RemoveNoise(toDecryptArray);
		
		byte[] toBeDecrypt = new byte[toDecryptArray.Length - instance.iv];
		
		// Retrieve encrypted value and stored into "toBeDecrypt"
		System.Array.Copy(toDecryptArray, instance.iv, toBeDecrypt, 0, toBeDecrypt.Length);
		
		// Retrieve iv value and stored into "Tmp"
		byte[] Tmp = new byte[instance.iv];
		System.Array.Copy(toDecryptArray, Tmp, instance.iv	);
		
		RijndaelManaged rijndaelCipher = new RijndaelManaged();
		
		// Set cipher mode (ECB, CBC, etc.)
		rijndaelCipher.Mode = instance.cipherMode;
		// Set padding mode (PKCS7, ANSIX923, etc.)
		rijndaelCipher.Padding = instance.paddingMode;		
		
		// Set Customize key size
		rijndaelCipher.KeySize = instance.keySize;
		rijndaelCipher.BlockSize = instance.keySize;
		
		// Set private key
		rijndaelCipher.Key = ASCIIEncoding.UTF8.GetBytes(instance.k);
		
		// Parse IV from sourceString
		rijndaelCipher.IV = Tmp;
		
		ICryptoTransform rijndaelDecryptor = rijndaelCipher.CreateDecryptor();			
		
		try {
			// Start decrypting.
			MemoryStream memStream = new MemoryStream(toBeDecrypt);
			
			using (CryptoStream csDecrypt = new CryptoStream(memStream, rijndaelCipher.CreateDecryptor(rijndaelCipher.Key, rijndaelCipher.IV), CryptoStreamMode.Read)) {
				using (var reader = new StreamReader(csDecrypt)) {
					cipherString = reader.ReadLine();
				}
			}
				
		} finally {
		}
		
		return cipherString;
	}
	
	static byte[] RemoveNoise(byte[] data)
	{
		string jkey = Md5.Md5Sum(instance.k);
		int j = jkey.Length;
		byte[] desc = new byte[data.Length];
		int c = data.Length;
		int i = 0;
		int curjkey = 0;
		
		for (i = 0; i < c; i++, curjkey++)
		{
			if (curjkey >= j)
				curjkey = 0;
			int tmp = (int)(data[i] - jkey[curjkey]);
			if (tmp < 0) {
				tmp += 256;
			}
			desc[i] = (byte)tmp;
		}
		
		return desc;
	}
	
	static byte[] AddNoise(byte[] data){
		string jkey = Md5.Md5Sum(instance.k);
		int j = jkey.Length;
		byte[] desc = new byte[data.Length];
		int c = data.Length;
		int i = 0;
		int curjkey = 0;
		
		for (i = 0; i < c; i++, curjkey++)
		{
			if (curjkey >= j)
				curjkey = 0;
			int tmp = (int)((data[i] + jkey[curjkey]) % 256);
			desc[i] = (byte)tmp;
		}
		
		return desc;
	}
}
