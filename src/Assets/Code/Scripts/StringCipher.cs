/*
 * Encrypts and decrypts strings with Rijndael in CBC mode with PKCS7 padding, using a key and IV
 * taken from the UTF-8 bytes of fixed strings, and carries the ciphertext as Base64. Encrypt and
 * Decrypt build identical settings, so one reverses the other.
 */
using UnityEngine;
using System;
using System.Security.Cryptography;
using System.Text;

public class StringCipher
{

    /// <summary>
    /// Its UTF-8 bytes must match the cipher's block size, or setting IV throws.
    /// </summary>
    private const string initVector = "PLACEHOLDER_IV16";

    // This constant is used to determine the keysize of the encryption algorithm
    private const int keysize = 256;
    
    public static string Encrypt(string plainText, string passPhrase)
    {
    	byte[] keyBytes = Encoding.UTF8.GetBytes("PLACEHOLDER_KEY_0123456789ABCDEF"); 
        byte[] plainTextBytes = Encoding.UTF8.GetBytes(plainText);

        RijndaelManaged symmetricKey = new RijndaelManaged();
        symmetricKey.Key =  keyBytes; 
        symmetricKey.IV = Encoding.UTF8.GetBytes(initVector);
        symmetricKey.Mode = System.Security.Cryptography.CipherMode.CBC; 
        symmetricKey.Padding = System.Security.Cryptography.PaddingMode.PKCS7;

        ICryptoTransform encryptor = symmetricKey.CreateEncryptor();
        // TransformFinalBlock pads and encrypts the whole input in one call, so even an empty
        // string yields one padded block.
        byte[] cipherTextBytes = encryptor.TransformFinalBlock(plainTextBytes, 0, plainTextBytes.Length); 
        return Convert.ToBase64String(cipherTextBytes, 0, cipherTextBytes.Length);
    }
    
    public static string Decrypt(string cipherText, string passPhrase)
    {
        byte[] keyBytes = Encoding.UTF8.GetBytes("PLACEHOLDER_KEY_0123456789ABCDEF");
     	byte[] cipherText_bytes = Convert.FromBase64String(cipherText);

        RijndaelManaged symmetricKey = new RijndaelManaged();
        symmetricKey.Key = keyBytes;
        symmetricKey.IV = Encoding.UTF8.GetBytes(initVector);
        symmetricKey.Mode = System.Security.Cryptography.CipherMode.CBC; 
        symmetricKey.Padding = System.Security.Cryptography.PaddingMode.PKCS7;

        ICryptoTransform decryptor = symmetricKey.CreateDecryptor();
        // Convert.FromBase64String throws FormatException on malformed input. Corrupted data
        // usually surfaces here as a CryptographicException when the padding is checked.
        byte[] plainText_bytes = decryptor.TransformFinalBlock(cipherText_bytes, 0, cipherText_bytes.Length); 
        return Encoding.UTF8.GetString(plainText_bytes); 
    }
}
