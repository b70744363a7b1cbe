using System;
using System.IO;
using System.Text;
using System.Security.Cryptography;

namespace Update
{
    public class PwdWordHash
    {
        /// <summary>
        /// 加密Sha1
        /// </summary>
        /// <param name="str"></param>
        /// <param name="encod"></param>
        /// <returns></returns>
        public static string HashSha1String(string str, Encoding encod)
        {
            return HashString(encod.GetBytes(str), "sha1");
        }

        /// <summary>
        /// 加密MD5
        /// </summary>
        /// <param name="str"></param>
        /// <param name="encod"></param>
        /// <returns></returns>
        public static string HashMD5String(string str, Encoding encod)
        {
            return HashString(encod.GetBytes(str), "md5");
        }

        /// <summary>
        /// md5加密
        /// </summary>
        /// <param name="buffer">字节数组</param>
        /// <returns></returns>
        public static string HashMD5Byte(byte[] buffer)
        {
            return HashString(buffer, "md5");
        }

        /// <summary>
        /// sha1加密
        /// </summary>
        /// <param name="buffer">字节数组</param>
        /// <returns></returns>
        public static string HashSha1Byte(byte[] buffer)
        {
            return HashString(buffer, "sha1");
        }

        /// <summary>
        /// Sha1判断String是否为文件
        /// </summary>
        /// <param name="str">文件路径或字符串</param>
        /// <param name="ifo">强行使用文件模式</param>
        /// <returns></returns>
        public static string HashSha1String(string str, IsFileOrString ifo)
        {
            if (ifo == IsFileOrString.IsFile)
            {
                if (!File.Exists(str))
                {
                    throw new Exception("文件不存在！");
                }
                var stream = new FileStream(str, FileMode.Open, FileAccess.Read);
                var s = HashData(stream, "sha1");
                stream.Close();
                return s;
            }
            else
            {
                return HashSha1String(str, Encoding.UTF8);
            }
        }

        /// <summary>
        /// MD5判断String是否为文件
        /// </summary>
        /// <param name="str">文件路径或字符串</param>
        /// <param name="ifo">强行使用文件模式</param>
        /// <returns></returns>
        public static string HashMD5String(string str, IsFileOrString ifo)
        {
            if (ifo == IsFileOrString.IsFile)
            {
                if (!File.Exists(str))
                {
                    throw new Exception("文件不存在！");
                }
                var stream = new FileStream(str, FileMode.Open, FileAccess.Read);
                var s = HashData(stream, "md5");
                stream.Close();
                return s;
            }
            else
            {
                return HashMD5String(str, Encoding.UTF8);
            }
        }



        /// <summary>
        /// 字符串加密
        /// </summary>
        /// <param name="b">原始字符串</param>
        /// <param name="algName">加密类型</param>
        /// <returns>哈希字符串</returns>
        private static string HashString(byte[] b, string algName)
        {
            if (algName == null)
            {
                throw new ArgumentNullException("algName 不能为 null");
            }
            HashAlgorithm algorithm;
            if (String.Compare(algName, "sha1", true) == 0)
            {
                algorithm = SHA1.Create();
            }
            else
            {
                if (String.Compare(algName, "md5", true) != 0)
                {
                    throw new Exception("algName 只能使用 sha1 或 md5");
                }
                algorithm = MD5.Create();
            }
            return BytesToHexString(algorithm.ComputeHash(b));
        }

        /// <summary>
        /// 对数据流进行加密
        /// </summary>
        /// <param name="stream">数据流</param>
        /// <param name="algName">加密类型</param>
        /// <returns>哈希字符串</returns>
        private static string HashData(Stream stream, string algName)
        {
            if (algName == null)
            {
                throw new ArgumentNullException("algName 不能为 null");
            }
            HashAlgorithm algorithm;
            if (String.Compare(algName, "sha1", true) == 0)
            {
                algorithm = SHA1.Create();
            }
            else
            {
                if (String.Compare(algName, "md5", true) != 0)
                {
                    throw new Exception("algName 只能使用 sha1 或 md5");
                }
                algorithm = MD5.Create();
            }
            return BytesToHexString(algorithm.ComputeHash(stream));
        }

        /// <summary>
        /// 字节数组转16进制字符串
        /// </summary>
        /// <param name="b"></param>
        /// <returns></returns>
        protected static string BytesToHexString(byte[] b)
        {
            var sb = new StringBuilder(b.Length * 2);
            foreach (var item in b)
            {
                sb.Append(ByteToHexString(item));
            }
            return sb.ToString();
        }

        /// <summary>
        /// byte转string
        /// </summary>
        /// <param name="by"></param>
        /// <returns></returns>
        protected static string ByteToHexString(byte by)
        {
            string str = String.Empty;
            str += by.ToString("X");
            if (str.Length < 2)
                str = '0' + str;
            return str;
        }

        #region RSA

        /// <summary>
        /// 根据公钥加密返回string
        /// </summary>
        /// <param name="str">要加密的字符</param>
        /// <param name="publicstr">公钥</param>
        /// <returns>string</returns>
        public static string EncryptGetString(string str, string publicstr)
        {
            return Convert.ToBase64String(EncryptGetBytes(str, publicstr));
        }

        /// <summary>
        /// 根据公钥加密返回Bytes
        /// </summary>
        /// <param name="str">要加密的字符</param>
        /// <param name="publicstr">公钥</param>
        /// <returns>bytes[]</returns>
        public static byte[] EncryptGetBytes(string str, string publicstr)
        {
            return EncryptGetBytes(System.Text.Encoding.Default.GetBytes(str), publicstr);
        }

        /// <summary>
        /// 根据公钥加密返回Bytes
        /// </summary>
        /// <param name="by">要加密的byte数组</param>
        /// <param name="publicstr">公钥</param>
        /// <returns>bytes[]</returns>
        private static byte[] EncryptGetBytes(byte[] by, string publicstr)
        {
            System.Security.Cryptography.RSACryptoServiceProvider myRsa = new System.Security.Cryptography.RSACryptoServiceProvider(512);
            myRsa.FromXmlString(publicstr);
            return myRsa.Encrypt(by, false);
        }

        /// <summary>
        /// 根据私钥解密返回string
        /// </summary>
        /// <param name="str">要解密的字符</param>
        /// <param name="Privatestr">私钥</param>
        /// <returns>string</returns>
        public static string DecryptGetString(string str, string Privatestr)
        {
            return System.Text.Encoding.Default.GetString(DecryptGetBytes(str, Privatestr));
        }

        /// <summary>
        /// 根据私钥解密返回Bytes
        /// </summary>
        /// <param name="str">要解密的字符</param>
        /// <param name="Privatestr">私钥</param>
        /// <returns>bytes[]</returns>
        private static byte[] DecryptGetBytes(string str, string Privatestr)
        {
            System.Security.Cryptography.RSACryptoServiceProvider myRsa = new System.Security.Cryptography.RSACryptoServiceProvider(512);
            myRsa.FromXmlString(Privatestr);
            return myRsa.Decrypt(Convert.FromBase64String(str), false);
        }

        /// <summary>
        /// 获取RSA数组
        /// </summary>
        /// <returns>公钥私钥string数组</returns>
        public static string[] GetRSAkey()
        {
            string[] str = new string[2];
            System.Security.Cryptography.RSACryptoServiceProvider myRsa = new System.Security.Cryptography.RSACryptoServiceProvider(512);
            str[0] = myRsa.ToXmlString(false);
            str[1] = myRsa.ToXmlString(true);
            return str;
        }
        #endregion


        #region Des加密
        private static byte[] Keys = { 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00 };
        /// <summary>
        /// 加密Des字符串
        /// </summary>
        /// <param name="encryptString"></param>
        /// <param name="encryptKey"></param>
        /// <returns></returns>
        public static string EncryptDES(string encryptString, string encryptKey)
        {
            try
            {
                byte[] rgbKey = Encoding.UTF8.GetBytes(encryptKey.Substring(0, 8));
                byte[] rgbIV = Keys;
                byte[] inputByteArray = Encoding.UTF8.GetBytes(encryptString);
                DESCryptoServiceProvider dCSP = new DESCryptoServiceProvider();
                using (MemoryStream mStream = new MemoryStream())
                {
                    CryptoStream cStream = new CryptoStream(mStream, dCSP.CreateEncryptor(rgbKey, rgbIV), CryptoStreamMode.Write);
                    cStream.Write(inputByteArray, 0, inputByteArray.Length);
                    cStream.FlushFinalBlock();
                    return Convert.ToBase64String(mStream.ToArray());
                }
            }
            catch
            {
                return encryptString;
            }
        }

        /// <summary>
        /// 解密Des字符串
        /// </summary>
        /// <param name="decryptString"></param>
        /// <param name="decryptKey"></param>
        /// <returns></returns>
        public static string DecryptDES(string decryptString, string decryptKey)
        {
            try
            {
                byte[] rgbKey = Encoding.UTF8.GetBytes(decryptKey.Substring(0, 8));
                byte[] rgbIV = Keys;
                byte[] inputByteArray = Convert.FromBase64String(decryptString);
                DESCryptoServiceProvider DCSP = new DESCryptoServiceProvider();
                using (MemoryStream mStream = new MemoryStream())
                {
                    CryptoStream cStream = new CryptoStream(mStream, DCSP.CreateDecryptor(rgbKey, rgbIV), CryptoStreamMode.Write);
                    cStream.Write(inputByteArray, 0, inputByteArray.Length);
                    cStream.FlushFinalBlock();
                    return Encoding.UTF8.GetString(mStream.ToArray());
                }
            }
            catch
            {
                return decryptString;
            }
        }
        #endregion
    }

}
