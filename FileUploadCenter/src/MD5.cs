/*
 * Static MD5 helper. The library type is written with its full namespace because this class's own
 * name MD5 hides it.
 */
using System;
using System.Text;

namespace FileUploadCenter
{
    public static class MD5
    {
        /// <summary>
        /// 文本UTF-8字节的MD5，小写十六进制
        /// </summary>
        public static string GetMd5String(string text)
        {
            return Convert.ToHexStringLower(System.Security.Cryptography.MD5.HashData(Encoding.UTF8.GetBytes(text)));
        }
    }
}
