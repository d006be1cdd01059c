/*
 * Encrypts a string with DES using fixed key and IV bytes, then Base64-encodes the ciphertext with
 * '/' replaced by '_'. The same input therefore always gives the same output.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace vCloud.Windows.Displayers.CarotidDisplayer.LicenseRegist
{
    public class MD5EncryptionHelper
    {
        public static string Md5Encrypt(string strSource)
        {
            var strByte = Encoding.Default.GetBytes(strSource);
            byte[] key = { 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00 };
            byte[] iv = { 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00 };
            var des = new DESCryptoServiceProvider
            {
                Key = key,  //定义密钥
                IV = iv  //定义初始化向量
            };
            var desEncrypt = des.CreateEncryptor();
            using (var memory = new MemoryStream())
            {
                using (var crStream = new CryptoStream(memory, desEncrypt, CryptoStreamMode.Write))
                {
                    crStream.Write(strByte, 0, strByte.Length);
                    // FlushFinalBlock writes the padded last block into the memory stream; reading
                    // the buffer before this call would leave that block out.
                    crStream.FlushFinalBlock();
                    return Convert.ToBase64String(memory.ToArray()).Replace("/", "_");
                }

            }
        }
    }
}
