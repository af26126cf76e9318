using System;
using System.Linq;
using System.Text;
using System.IO;
using System.Security.Cryptography;

namespace Interbanking
{
    /// <summary>
    /// Symmetric text encryption. Both string overloads derive the key and IV from pwdCrypt and the
    /// same salt, so only that passphrase and salt pair can read back the text.
    /// </summary>
    public class EncDec
    {
        // Define the secret private key value.
        // Do not change this value after you begin
        // encrypting data with it. If you do, you
        // will not longer be able to decrypt that data!
        // You should change this to a different series
        // of random characters. The longer the string,
        // the better.
        private const string pwdCrypt = "YOUR_ENCRYPTION_PASSPHRASE";

        // This function does the actual data encryption. It takes as arguments
        // the data to be encrypted which is an array of bytes, the encryption
        // Key, and the encryption IV, both arrays of bytes. It returns the
        // encrypted data as an array of bytes.
        public static byte[] Encrypt(byte[] clearData, byte[] Key, byte[] IV)
        {
              
            // Initialize a memory stream to make the
            // encryption in.
            MemoryStream ms = new MemoryStream();

            // Set up the encryption objects.
            Rijndael alg = Rijndael.Create();
            // Rijndael accepts keys of 16, 24 or 32 bytes and a 16-byte IV at its default block
            // size. Other lengths throw here.
            alg.Key = Key;
            alg.IV = IV;
            // The CryptoStream must be closed before ms.ToArray(), because Close writes the final
            // padded block. MemoryStream.ToArray still works after the stream is closed.
            CryptoStream cs = new CryptoStream(ms,
                alg.CreateEncryptor(), CryptoStreamMode.Write);

            // Encrypt the data.
            cs.Write(clearData, 0, clearData.Length);

            // End the encryption.
            cs.Close();

            // Get the encrypted data.
            byte[] encryptedData = ms.ToArray();

            // Return the encrypted data.
            return encryptedData;
        }

        // This function converts a plain-text string into an
        // encrypted string that can be printed or transmitted.
        public static string Encrypt(string clearText)
        {
                        // Get the private key string.
            string pwd = pwdCrypt;
            
            // Convert the clear text into a byte array.
            byte[] clearData = System.Text.Encoding.Unicode.GetBytes(clearText);

            // The salt value must be at least 8 bytes.
            byte[] saltBytes = new byte[] { 
                1, 2, 3, 4, 5, 6, 7, 8, 9, 10, 11, 12, 13 };
                
            // Get the key and IV.
            PasswordDeriveBytes pdb = new PasswordDeriveBytes(pwd, saltBytes);

            // The order matters: the key is the first 32 bytes (256 bits) from the derive stream
            // and the IV is the next 16. Decrypt must request the same counts in the same order.
            byte[] Key = pdb.GetBytes(32);
            byte[] IV = pdb.GetBytes(16);

           // The plain text is UTF-16 encoded. For example, "abc" is 6 bytes, padded to one
           // 16-byte block, which becomes 24 base-64 characters.
           return Convert.ToBase64String(Encrypt(clearData, Key, IV));
            
        }

       

        // This function does the data decryption. It takes as arguments
        // the data to be decrypted, which is an array of bytes, the decryption
        // Key, and the decryption IV, also arrays of bytes. It returns the
        // decrypted data as an array of bytes.
        public static byte[] Decrypt(byte[] cipherData, byte[] Key, byte[] IV)

        {

            // Initialize a memory stream to make the
            // decryption in.
            MemoryStream ms = new MemoryStream();

            // Set up the decryption objects.
            Rijndael alg = Rijndael.Create();
            alg.Key = Key;
            alg.IV = IV;
            CryptoStream cs = new CryptoStream(ms,
                alg.CreateDecryptor(), CryptoStreamMode.Write);

            // Decrypt the data.
            cs.Write(cipherData, 0, cipherData.Length);

            // End the decryption.
            cs.Close();

            // Get the decrypted data.
            byte[] decryptedData = ms.ToArray();

            // Return the decrypted data.
            return decryptedData;
        }
        // This function reverts the process of Encrypt, turning base-64
        // text into encrypted byte values. It calls the other
        // Decrypt function to produce a clear-text string.
        public static string Decrypt(string cipherText)
        {
            
            // Get the private key string.
            string pwd = pwdCrypt;
            
            // Convert the base-64 string into an array of bytes.
            byte[] cipherData = Convert.FromBase64String(cipherText);

            // The salt value must be at least 8 bytes.
            byte[] saltBytes = new byte[] { 
                1, 2, 3, 4, 5, 6, 7, 8, 9, 10, 11, 12, 13 };
                
            // Get the key and IV, using the key string and the salt.
            PasswordDeriveBytes pdb = new PasswordDeriveBytes(pwd, saltBytes);

            // This must mirror Encrypt exactly (same salt, 32 bytes then 16), or the key and IV
            // will differ.
            byte[] Key = pdb.GetBytes(32);
            byte[] IV = pdb.GetBytes(16);

            // A wrong passphrase or altered data usually throws a CryptographicException on
            // padding when the stream closes.
            byte[] b = Decrypt(cipherData, Key, IV);
            
            // This must decode as UTF-16 to match the encoding used in Encrypt.
            return Encoding.Unicode .GetString(b);
        }
    }
}
