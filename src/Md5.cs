using UnityEngine;
using System.Security.Cryptography;
using System.Text;

public class Md5 : Object
{
	//MD5 hex digest of a string
	public static string Md5Sum(string strToHash){
		System.Text.UTF8Encoding ue = new System.Text.UTF8Encoding();
		byte[] bytes = ue.GetBytes(strToHash);
		
		// hash bytes
		MD5CryptoServiceProvider md5 = new MD5CryptoServiceProvider();
		byte[] hashBytes = md5.ComputeHash(bytes);
		
		// Convert the hash bytes to a string (base 16)
		string hashString = "";
		
		for (int i = 0; i < hashBytes.Length; i++) {
			// Each byte becomes two lowercase hex digits, so 10 gives "0a" and the 16-byte digest
			// gives 32 characters.
			hashString += System.Convert.ToString(hashBytes[i], 16).PadLeft(2, '0');
		}
		
		return hashString.PadLeft(32, '0');
	}	
}
