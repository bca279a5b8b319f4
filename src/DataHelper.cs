/*
 * Computes the MD5 of text as lowercase hexadecimal.
 */
using System;
using System.Security.Cryptography;
using System.Text;

namespace DalviTra
{
    public static class DataHelper
    {
        /// <summary>
        /// 文本 UTF-8 编码的 md5，小写十六进制
        /// </summary>
        public static string Md5(string text)
        {
            // Convert.ToHexString returns uppercase, hence the lowering; the result is always 32
            // characters.
            return Convert.ToHexString(MD5.HashData(Encoding.UTF8.GetBytes(text))).ToLowerInvariant();
        }
    }
}
