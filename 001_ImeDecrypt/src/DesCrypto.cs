/*
 * Provides DES string encryption in three separate pairs, each returning Base64 ciphertext and
 * needing the same key material to decrypt. DESEncrypt/DESDecrypt take an explicit ASCII key and
 * IV and pass one line of text through a StreamWriter/StreamReader. Encrypt/Decrypt use the
 * instance's EncryptKey, which is set in the constructor or through setKey, as both key and IV.
 * The static EncryptDES/DecryptDES take a UTF-8 key, use the shared Keys array as IV, and swallow
 * errors. Ciphertext from one pair cannot be read by another, because key encoding, IV and text
 * encoding differ between them.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using StringProtection;

namespace ImeDecrypt
{
    class DesCrypto
    {
        //加解密密匙
        private static byte[] Keys = { 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00 };
        /// <summary>
        /// Key text for Encrypt and Decrypt; its UTF-16 bytes must total 8, that is 4 characters,
        /// or DES key creation throws.
        /// </summary>
        private string EncryptKey;
        /// <summary>
        /// Write-only; replaces the key used by later Encrypt and Decrypt calls on this instance.
        /// </summary>
        public string setKey
        {
            set
            {
                this.EncryptKey = value;
            }
        }

        public DesCrypto()
        {
            EncryptKey = MethodNameHelper.MethodName(6430);
        }

        /// <summary>
        /// 加密函数
        /// </summary>
        /// <param name="strPlain">明码</param>
        /// <param name="strDESKey">密匙</param>
        /// <param name="strDESIV">密匙</param>
        /// <returns></returns>
        public string DESEncrypt(string strPlain, string strDESKey, string strDESIV)
        {
            //将mDESKey 转换为byte数组，密钥应该为8位

                strDESKey = strDESKey.Substring(0, 8);
            // The Substring above throws if the key is shorter than 8 characters; ASCII gives one
            // byte per character, so the key is exactly 8 bytes, and the IV string must likewise
            // yield 8 bytes.
            byte[] bytesDESKey = System.Text.ASCIIEncoding.ASCII.GetBytes(strDESKey);

            //将mDESIV转换为byte数组，为8位
            byte[] bytesDESIV = System.Text.ASCIIEncoding.ASCII.GetBytes(
             strDESIV);

            //实例DES加密类
            DESCryptoServiceProvider descsp = new DESCryptoServiceProvider();
            //实例内存流对象，后面用用来装载加解密数据
            MemoryStream ms = new MemoryStream();
            //实例加解密流对象
            CryptoStream CryptStream =
              new CryptoStream(ms,
              descsp.CreateEncryptor(bytesDESKey,
              bytesDESIV),
              CryptoStreamMode.Write);

            //开始加密
            StreamWriter sw = new StreamWriter(CryptStream);
            // WriteLine also encrypts a trailing newline; DESDecrypt reads back with ReadLine,
            // which drops it, but text containing a line break comes back only up to its first
            // break.
            sw.WriteLine(strPlain);
            // Closing the writer closes the CryptoStream beneath it, which writes the padded final
            // block; ToArray still works on the closed MemoryStream.
            sw.Close();
            CryptStream.Close();

            //取得加密后的密文(byte数组)
            byte[] bytesOut = ms.ToArray();
            ms.Close();

            return Convert.ToBase64String(bytesOut);


        }
        /// <summary>
        /// 根据DES初始密匙解密字符串
        /// </summary>
        /// <param name="strCipher">密文</param>
        /// <param name="strDESKey">DES初始密匙</param>
        /// <param name="strDESIV">IV</param>
        /// <returns>解密后的字符串</returns>
        public string DESDecrypt(string strCipher, string strDESKey, string strDESIV)
            {
            //将mDESKey 转换为byte数组，密钥应该为8位
            strDESKey = strDESKey.Substring(0, 8);

            byte[] bytesDESKey =
             System.Text.ASCIIEncoding.ASCII.GetBytes(strDESKey);
            //将mDESIV转换为byte数组，为8位
            byte[] bytesDESIV =
            System.Text.ASCIIEncoding.ASCII.GetBytes(strDESIV);

            //将字符串(密文)转换为byte数组
            byte[] bytesIn = Convert.FromBase64String(strCipher);

            //实例DES解密类
            DESCryptoServiceProvider descsp = new DESCryptoServiceProvider();

            //实例内存流
            MemoryStream ms = new MemoryStream(bytesIn);
            //实例加解密流
            CryptoStream CryptStream = new CryptoStream(ms,
             descsp.CreateDecryptor(bytesDESKey, bytesDESIV),
             CryptoStreamMode.Read);

            //实例读取流，并从加解密流中读取(解密)数据
            StreamReader sr = new StreamReader(CryptStream);

            //将解密后的数据转化为字符串返回
            string strResult = sr.ReadLine();

            //关闭读取流
            sr.Close();
            //关闭加解密流
            CryptStream.Close();
            //关闭内存流
            ms.Close();

            // Only the first decrypted line is returned; Base64 and decryption exceptions are not
            // caught here and reach the caller.
            return strResult;

        }
        public string Encrypt(string str)
        {
            DESCryptoServiceProvider descsp = new DESCryptoServiceProvider();
            // UTF-16 gives two bytes per character, so a 4-character EncryptKey forms the 8-byte
            // DES key; the same bytes also serve as IV below.
            byte[] key = Encoding.Unicode.GetBytes(EncryptKey);
            byte[] data = Encoding.Unicode.GetBytes(str);

            MemoryStream Memory = new MemoryStream();
            CryptoStream Encryptor = new CryptoStream(Memory, descsp.CreateEncryptor(key, key), CryptoStreamMode.Write);
            Encryptor.Write(data, 0, data.Length);
            // FlushFinalBlock pads and writes the last block; without it the trailing partial
            // block would be missing from Memory.
            Encryptor.FlushFinalBlock();
            return Convert.ToBase64String(Memory.ToArray());
        }

        public string Decrypt(string str)
        {
            DESCryptoServiceProvider descsp = new DESCryptoServiceProvider();
            byte[] key = Encoding.Unicode.GetBytes(EncryptKey);
            byte[] data = Convert.FromBase64String(str);

            MemoryStream MemoryDecrypt = new MemoryStream();
            // Decryption runs in write mode: ciphertext is pushed through and plaintext collects
            // in MemoryDecrypt, then is decoded as UTF-16 to mirror Encrypt.
            CryptoStream Decryptor = new CryptoStream(MemoryDecrypt, descsp.CreateDecryptor(key, key), CryptoStreamMode.Write);
            Decryptor.Write(data, 0, data.Length);
            Decryptor.FlushFinalBlock();
            return Encoding.Unicode.GetString(MemoryDecrypt.ToArray());
        }

        /// <summary>
        /// DES加密字符串
        /// </summary>
        /// <param name="encryptString">待加密的字符串</param>
        /// <param name="encryptKey">加密密钥,要求为8位</param>
        /// <returns>加密成功返回加密后的字符串，失败返回源串</returns>
        public static string EncryptDES(string encryptString, string encryptKey)
        {
            try
            {
                // A key shorter than 8 characters throws in Substring, and non-ASCII characters
                // give more than 8 UTF-8 bytes, which DES rejects; both cases land in the catch.
                byte[] rgbKey = Encoding.UTF8.GetBytes(encryptKey.Substring(0, 8));
                byte[] rgbIV = Keys;
                byte[] inputByteArray = Encoding.UTF8.GetBytes(encryptString);
                DESCryptoServiceProvider dCSP = new DESCryptoServiceProvider();
                MemoryStream mStream = new MemoryStream();
                CryptoStream cStream = new CryptoStream(mStream, dCSP.CreateEncryptor(rgbKey, rgbIV), CryptoStreamMode.Write);
                cStream.Write(inputByteArray, 0, inputByteArray.Length);
                cStream.FlushFinalBlock();
                return Convert.ToBase64String(mStream.ToArray());
            }
            catch
            {
                // On any failure the plaintext comes back unchanged, so the return value alone
                // does not show whether encryption happened.
                return encryptString;
            }
        }

        /// <summary>
        /// DES解密字符串
        /// </summary>
        /// <param name="decryptString">待解密的字符串</param>
        /// <param name="decryptKey">解密密钥,要求为8位,和加密密钥相同</param>
        /// <returns>解密成功返回解密后的字符串，失败返源串</returns>
        public static string DecryptDES(string decryptString, string decryptKey)
        {
            try
            {
                byte[] rgbKey = Encoding.UTF8.GetBytes(decryptKey.Substring(0, 8));
                byte[] rgbIV = Keys;
                // Throws on text that is not valid Base64, which the catch below handles.
                byte[] inputByteArray = Convert.FromBase64String(decryptString);
                DESCryptoServiceProvider DCSP = new DESCryptoServiceProvider();
                MemoryStream mStream = new MemoryStream();
                CryptoStream cStream = new CryptoStream(mStream, DCSP.CreateDecryptor(rgbKey, rgbIV), CryptoStreamMode.Write);
                cStream.Write(inputByteArray, 0, inputByteArray.Length);
                cStream.FlushFinalBlock();
                return Encoding.UTF8.GetString(mStream.ToArray());
            }
            catch
            {
                // A wrong key, bad padding or non-Base64 input all return the input exactly as
                // given.
                return decryptString;
            }

        }


    }
}
