/*
 * DES encryption and decryption of whole byte arrays, with 8-byte keys built from a native library
 * named deskey. GetResNumber and GetIndexNumber each call one exported function for indices 0 to 7
 * and keep the low byte of each result. Encrypt and Decrypt use the same array as both key and IV,
 * so the key must be 8 bytes long, and data decrypts only with the key it was encrypted with.
 */
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;
using System.Security.Cryptography;

namespace Zero.Plugins.Utils
{
    public static class DESCrypto
    {
        [DllImport("deskey", EntryPoint = "GetIndexKey", CallingConvention = CallingConvention.Cdecl)]
        public static extern int GetIndexKey(int i);
        [DllImport("deskey", EntryPoint = "GetResKey", CallingConvention = CallingConvention.Cdecl)]
        public static extern int GetResKey(int i);

        public static byte[] GetResNumber()
        {
            List<byte> tmp = new List<byte>();
            for (int i = 0; i < 8; i++)
            {
                // The cast keeps only the low 8 bits of each returned int.
                tmp.Add((byte)GetResKey(i));
            }
            return tmp.ToArray();
        }

        public static byte[] GetIndexNumber()
        {
            List<byte> tmp = new List<byte>();
            for (int i = 0; i < 8; i++)
            {
                tmp.Add((byte)GetIndexKey(i));
            }
            return tmp.ToArray();
        }

        /// <summary>
        /// FlushFinalBlock adds the provider's default padding, so the output rounds up to a
        /// multiple of 8 bytes; for example, 10 input bytes give 16.
        /// </summary>
        public static byte[] Encrypt(byte[] ToEncrypt, byte[] Key)
        {
            DESCryptoServiceProvider DES = new DESCryptoServiceProvider();
            DES.Key = Key;
            DES.IV = Key;
            using (MemoryStream mStream = new MemoryStream())
            {
                using (CryptoStream cStream = new CryptoStream(mStream, DES.CreateEncryptor(), CryptoStreamMode.Write))
                {
                    cStream.Write(ToEncrypt, 0, ToEncrypt.Length);
                    cStream.FlushFinalBlock();
                    return mStream.ToArray();
                }
            }
        }

        /// <summary>
        /// A key that does not match the one used to encrypt usually shows up as a padding
        /// CryptographicException at FlushFinalBlock.
        /// </summary>
        public static byte[] Decrypt(byte[] ToDecrypt, byte[] Key)
        {
            DESCryptoServiceProvider DES = new DESCryptoServiceProvider();
            DES.Key = Key;
            DES.IV = Key;
            using (MemoryStream mStream = new MemoryStream())
            {
                using (CryptoStream cStream = new CryptoStream(mStream, DES.CreateDecryptor(), CryptoStreamMode.Write))
                {
                    cStream.Write(ToDecrypt, 0, ToDecrypt.Length);
                    cStream.FlushFinalBlock();
                    return mStream.ToArray();
                }
            }
        }

        /// <summary>
        /// Generates a fresh random DES key and returns it as ASCII text.
        /// </summary>
        public static string GenerateKey()
        {
            DES des = DES.Create();
            return System.Text.Encoding.ASCII.GetString(des.Key);
        }
    }

}
