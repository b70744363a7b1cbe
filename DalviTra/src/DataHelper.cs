using System;
using System.Security.Cryptography;
using System.Text;

/// <summary>
/// 数据转换：MD5、字符串字节、AES解密
/// </summary>
public static class DataHelper
{
    /// <summary>
    /// UTF-8 字符串的MD5，32位小写十六进制
    /// </summary>
    public static string Md5(string text)
    {
        using (var md5 = MD5.Create())
        {
            var bytes = md5.ComputeHash(Encoding.UTF8.GetBytes(text ?? ""));
            var sb = new StringBuilder(bytes.Length * 2);
            foreach (var b in bytes)
            {
                sb.Append(b.ToString("x2"));
            }
            return sb.ToString();
        }
    }

    /// <summary>
    /// 字符串转 UTF-8 字节
    /// </summary>
    public static byte[] StringToBytes(this string text)
    {
        return Encoding.UTF8.GetBytes(text ?? "");
    }

    /// <summary>
    /// 服务器返回的加密数据解密：Base64 密文，AES/ECB/PKCS7，密钥为 UTF-8 字节，不足16、24、32位时补0
    /// </summary>
    public static string AesDecrypt(string text, string key)
    {
        using (var aes = Aes.Create())
        {
            aes.Mode = CipherMode.ECB;
            aes.Padding = PaddingMode.PKCS7;
            aes.Key = AesKey(key);
            var cipher = Convert.FromBase64String(text.Trim());
            using (var decryptor = aes.CreateDecryptor())
            {
                return Encoding.UTF8.GetString(decryptor.TransformFinalBlock(cipher, 0, cipher.Length));
            }
        }
    }

    private static byte[] AesKey(string key)
    {
        var bytes = Encoding.UTF8.GetBytes(key);
        var length = bytes.Length <= 16 ? 16 : bytes.Length <= 24 ? 24 : 32;
        Array.Resize(ref bytes, length);
        return bytes;
    }
}
