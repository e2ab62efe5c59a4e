/*
 * Extension methods on strings: regex checks for numbers, integers and email addresses, DES
 * encryption and decryption to and from Base64 text, full-width to half-width conversion, and a
 * hand-off to JsonHelper for deserializing. Both DES methods normalise the key and IV the same way
 * and turn them into bytes through GetBytes, so text only decrypts with a key and IV that
 * normalise to the same eight bytes used to encrypt it. The one-argument DES overloads share one
 * fixed IV, which keeps them paired with each other.
 */
using System;
using System.Text;
using System.Text.RegularExpressions;
using System.IO;
using System.Security.Cryptography;
using WorkStation.Frameworks.Core.Json;

namespace WorkStation.Frameworks.Core.Extensions
{
    /// <summary>
    /// 字符串扩展帮助类
    /// </summary>
    public static class StringExtensions
    {
        #region  全角常量定义

        /// <summary>
        /// Code-point bounds of the full-width printable block (65281-65374) and its half-width
        /// counterpart (33-126), which ToDBC maps between.
        /// </summary>
        const int MaxSBCcaseToInt = 65374;
        const int MinSBCcaseToInt = 65281;
        const int MaxDBCcaseToInt = 126;
        const int MinDBCcaseToInt = 33;
        const int SBCBlankToInt = 12288;//十进制int值
        const int DBCBlankToInt = 32;
        /// <summary>
        /// 全角字符与半角字符的差值
        /// </summary>
        const int Margin = 65248;

        #endregion

        /// <summary>
        /// 是否是数字
        /// </summary>
        /// <param name="sText"></param>
        /// <returns></returns>
        public static bool IsNumber(this string sText)
        {
            // Accepts an optional minus sign, one or more digits and an optional fraction with at
            // least one digit: "-12.5" passes, while "+3", ".5" and "1." fail; a null input makes
            // Regex.IsMatch throw.
            if (!Regex.IsMatch(sText, @"^(-?\d+)(\.\d+)?$"))
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// 是否是整数
        /// </summary>
        public static bool IsInteger(this string sText)
        {
            // Matches digit strings of any length, so a value that passes may still be too large
            // for int or long.
            if (Regex.IsMatch(sText, @"^-?\d+$"))
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// 是否是Email
        /// </summary>
        public static bool IsEmail(this string sText)
        {
            if (Regex.IsMatch(sText, @"^\w+([-+.]\w+)*@\w+([-.]\w+)*\.\w+([-.]\w+)*$"))
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// 采用指定的iv向量，对sText进行DES加密
        /// </summary>
        /// <param name="sText">源文本</param>
        /// <param name="key">加密秘钥</param>
        /// <returns>加密后的字符串</returns>
        public static string DESEncrypt(this string sText, string key, string iv)
        {
            string retValue = "";

            MemoryStream ms = null;
            CryptoStream cs = null;
            StreamWriter sw = null;
            // DES needs exactly eight key bytes, so a shorter key is right-padded with 'X' and a
            // longer one is cut: "abc" becomes "abcXXXXX", "abcdefghij" becomes "abcdefgh".
            if (key.Length != 8)
            {
                if (key.Length < 8)
                {
                    string SK = "";
                    for (int i = 0; i < 8 - key.Length; i++)
                    {
                        SK += "X";
                    }
                    key += SK;
                }
                if (key.Length > 8)
                {
                    key = key.Substring(0, 8);
                }
            }
            // The IV gets the same eight-character padding or truncation as the key.
            if (iv.Length != 8)
            {
                if (iv.Length < 8)
                {
                    string SIV = "";
                    for (int i = 0; i < 8 - iv.Length; i++)
                    {
                        SIV += "X";
                    }
                    iv += SIV;
                }
                if (iv.Length > 8)
                {
                    iv = iv.Substring(0, 8);
                }
            }
            try
            {
                DESCryptoServiceProvider provider = new DESCryptoServiceProvider();
                ms = new MemoryStream();
                // GetBytes uses ASCII, so each of the eight characters yields one byte; characters
                // outside ASCII do not keep their own byte values.
                cs = new CryptoStream(ms, provider.CreateEncryptor(key.GetBytes(), iv.GetBytes()), CryptoStreamMode.Write);
                sw = new StreamWriter(cs);
                sw.Write(sText);
                // The writer is flushed first so every character reaches the cipher, then
                // FlushFinalBlock writes the padded last block; reading the stream before both
                // steps would lose the tail.
                sw.Flush();
                cs.FlushFinalBlock();
                // GetBuffer can return more bytes than were written, so only the first ms.Length
                // bytes are Base64-encoded.
                retValue = Convert.ToBase64String(ms.GetBuffer(), 0, Convert.ToInt32(ms.Length));
            }
            catch (Exception)
            {
                throw;
            }
            finally
            {
                if (sw != null)
                {
                    sw.Flush();
                    sw.Close();
                }
                if (cs != null)
                {
                    cs.Flush();
                    cs.Close();
                }
                if (ms != null)
                {
                    ms.Flush();
                    ms.Close();
                }
            }

            return retValue;
        }

        /// <summary>
        /// 采用默认iv向量进行加密
        /// </summary>
        /// <param name="sText">源文本</param>
        /// <param name="key">加密秘钥</param>
        /// <returns>返回加密之后的字符串</returns>
        public static string DESEncrypt(this string sText, string key)
        {
            // Uses the same fixed IV as the one-argument DESDecrypt, so text from this overload
            // decrypts through that overload or with the same IV passed explicitly.
            return DESEncrypt(sText, key, "12345678");
        }

        /// <summary>
        /// 对sText进行DES解密
        /// </summary>
        public static string DESDecrypt(this string sText, string key, string iv)
        {
            string retValue = "";

            MemoryStream ms = null;
            CryptoStream cs = null;
            StreamReader sr = null;

            // Key and IV are normalised exactly as in DESEncrypt; a change here must be made there
            // too or existing ciphertext stops decrypting.
            if (key.Length != 8)
            {
                if (key.Length < 8)
                {
                    string SK = "";
                    for (int i = 0; i < 8 - key.Length; i++)
                    {
                        SK += "X";
                    }
                    key += SK;
                }
                if (key.Length > 8)
                {
                    key = key.Substring(0, 8);
                }
            }
            if (iv.Length != 8)
            {
                if (iv.Length < 8)
                {
                    string SIV = "";
                    for (int i = 0; i < 8 - iv.Length; i++)
                    {
                        SIV += "X";
                    }
                    iv += SIV;
                }
                if (iv.Length > 8)
                {
                    iv = iv.Substring(0, 8);
                }
            }
            try
            {
                DESCryptoServiceProvider cP = new DESCryptoServiceProvider();
                // The input must be Base64 as produced by DESEncrypt; other text makes
                // Convert.FromBase64String throw FormatException.
                ms = new MemoryStream(Convert.FromBase64String(sText));
                cs = new CryptoStream(ms, cP.CreateDecryptor(key.GetBytes(), iv.GetBytes()), CryptoStreamMode.Read);
                sr = new StreamReader(cs);
                // ReadToEnd pulls all decrypted bytes through the cipher, and the reader decodes
                // them with its default encoding, matching the StreamWriter default used when
                // encrypting.
                retValue = sr.ReadToEnd();
            }
            catch (Exception)
            {
                throw;
            }
            finally
            {
                if (sr != null)
                {
                    sr.Close();
                }
                if (cs != null)
                {
                    cs.Flush();
                    cs.Close();
                }
                if (ms != null)
                {
                    ms.Flush();
                    ms.Close();
                }
            }

            return retValue;
        }

        /// <summary>
        /// 采用默认iv向量，对字符串进行解密
        /// </summary>
        public static string DESDecrypt(this string sText, string key)
        {
            return DESDecrypt(sText, key, "12345678");
        }

        /// <summary>
        /// 得到字符串的Byte[]数组
        /// </summary>
        public static Byte[] GetBytes(this string sText)
        {
            // ASCII gives one byte per character, which keeps the DES key and IV at eight bytes
            // after padding.
            return System.Text.Encoding.ASCII.GetBytes(sText);
        }
        /// <summary>
        /// 转半角的函数(DBC case)
        /// 全角空格为12288，半角空格为32
        /// 其他字符半角(33-126)与全角(65281-65374)的对应关系是：均相差65248
        /// </summary>
        /// <param name="sText">任意字符串</param>
        /// <returns>半角字符串</returns>
        /// <remarks>全角半角是一一对应的，可用逆运算</remarks>
        public static string ToDBC(this string sText)
        {
            // Works on a copy of the characters and returns a new string; characters outside the
            // mapped ranges are left as they are.
            char[] c = sText.ToCharArray();
            for (int i = 0; i < c.Length; i++)
            {
                // The full-width space (12288) lies outside the 65281-65374 block, so it needs its
                // own mapping to 32.
                if (c[i] == SBCBlankToInt)
                {
                    c[i] = Convert.ToChar(DBCBlankToInt);
                }
                else if (c[i] >= MinSBCcaseToInt && c[i] <= MaxSBCcaseToInt)
                {
                    // Subtracting Margin maps, for example, 'Ａ' (65313) to 65, which is 'A'.
                    c[i] = Convert.ToChar(c[i] - Margin);
                }
            }
            return new String(c);
        }

        /// <summary>
        /// 把JSON字符串转换成对象
        /// </summary>
        /// <param name="sText">JSON字符字符串</param>
        public static TObject JsonToObject<TObject>(this string sText)
        {
            return JsonHelper.ToObject<TObject>(sText);
        }
    }
}
