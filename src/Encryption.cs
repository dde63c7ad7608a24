/*
 * Encrypts and decrypts strings with Rijndael in CBC mode with PKCS7 padding, a 256-bit key and a
 * 128-bit block. The constructor derives the key from a SHA-256 hex digest and draws a random IV.
 * It builds one encryptor and one decryptor, which every call on the instance reuses. The string
 * methods only add Base64 around the byte methods, and GetIV exposes the IV so that a receiver
 * holding the same key can decrypt.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using UnityEngine;

public class Encryption
{
    private ICryptoTransform EncryptorTransform, DecryptorTransform;
    private UTF8Encoding UTFEncoder;
    private string iv;

    public Encryption(string key)
    {
        RijndaelManaged rm = new RijndaelManaged();
        rm.Mode = CipherMode.CBC;
        rm.Padding = PaddingMode.PKCS7;
        rm.KeySize = 256;
        rm.BlockSize = 128;

        iv = GenerateIV();

        // sha256(key, 32) gives 32 hex characters, which are 32 UTF-8 bytes for the 256-bit key;
        // the 16-character IV gives the 16 bytes that one block needs.
        EncryptorTransform = rm.CreateEncryptor(Encoding.UTF8.GetBytes(sha256(key, 32)), Encoding.UTF8.GetBytes(iv));
        DecryptorTransform = rm.CreateDecryptor(Encoding.UTF8.GetBytes(sha256(key, 32)), Encoding.UTF8.GetBytes(iv));
        UTFEncoder = new UTF8Encoding();
    }

    public string GetIV() {
        return iv;
    }

    public string EncryptToString(string TextValue)
    {
        return Convert.ToBase64String(Encrypt(TextValue));
    }

    public byte[] Encrypt(string TextValue)
    {
        byte[] bytes = UTFEncoder.GetBytes(TextValue);

        MemoryStream ms = new MemoryStream();
        CryptoStream encrypting = new CryptoStream(ms, this.EncryptorTransform, CryptoStreamMode.Write);
        encrypting.Write(bytes, 0, bytes.Length);
        // Writes the final PKCS7-padded block before ms is read; for example, 20 input bytes yield
        // 32 bytes of ciphertext.
        encrypting.FlushFinalBlock();

        ms.Position = 0;
        byte[] encrypted = new byte[ms.Length];
        ms.Read(encrypted, 0, encrypted.Length);

        encrypting.Close();
        ms.Close();

        return encrypted;
    }

    public string DecryptString(string EncryptedString)
    {
        return Decrypt(Convert.FromBase64String(EncryptedString));
    }

    public string Decrypt(byte[] EncryptedValue)
    {
        MemoryStream ms = new MemoryStream();
        CryptoStream decrypting = new CryptoStream(ms, DecryptorTransform, CryptoStreamMode.Write);
        decrypting.Write(EncryptedValue, 0, EncryptedValue.Length);
        // Decrypts the last block and strips its padding, which leaves only the original UTF-8
        // bytes in ms.
        decrypting.FlushFinalBlock();

        ms.Position = 0;
        byte[] decryptedBytes = new byte[ms.Length];
        ms.Read(decryptedBytes, 0, decryptedBytes.Length);
        ms.Close();

        return UTFEncoder.GetString(decryptedBytes);
    }

    public static string sha256(string text, int length)
    {
        byte[] textBytes = Encoding.UTF8.GetBytes(text);

        SHA256Managed sha256 = new SHA256Managed();
        byte[] hash = sha256.ComputeHash(textBytes);

        string hashString = string.Empty;
        foreach (byte x in hash)
        {
            hashString += string.Format("{0:x2}", x);
        }

        // The digest is 32 bytes, so the hex string is always 64 characters; a length above 64
        // returns it whole, and length 32 keeps the first half.
        if(length > hashString.Length)
        {
            return hashString;
        }
        else
        {
            return hashString.Substring(0, length);
        }
    }

    private static string GenerateIV()
    {
        var rng = new RNGCryptoServiceProvider();
        byte[] buffer = new byte[32];
        rng.GetBytes(buffer);
        string base64 = Convert.ToBase64String(buffer);
        // 32 random bytes encode to 44 Base64 characters, so Math.Min picks 16.
        string iv = base64.Substring(0, Math.Min(base64.Length, 16));
        return iv;
    }
}
