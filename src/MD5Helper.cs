/*
 * Turns text or a file's contents into an MD5 digest written as lowercase hexadecimal. md5ByStr
 * hashes the UTF-8 bytes of a string, and md5ByFile streams the file through the hash. Both write
 * each of the 16 digest bytes as two hex digits, so the result is 32 characters long.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using UnityEngine;

public class MD5Helper
{
    /// <summary>
    /// 计算字符串的MD5值
    /// </summary>
    public static string md5ByStr(string source)
    {
        //MD5CryptoServiceProvider:执行转换以计算另一块数据的哈希代码。
        MD5CryptoServiceProvider md5 = new MD5CryptoServiceProvider();     //实例化一个md5对像
        // 哈希后是一个字节类型的数组，这里要注意编码UTF8/Unicode等的选择　
        byte[] hash = md5.ComputeHash(Encoding.UTF8.GetBytes(source), 0, Encoding.UTF8.GetBytes(source).Length);
        //ComputeHash - 计算指定字节数组的哈希值
        md5.Clear();//Releases all resources used by this object.
        string destString = "";
        // Convert.ToString with base 16 yields lowercase digits, which matches the "x2" format
        // used in md5ByFile.
        for (int i = 0; i < hash.Length; i++)
        {
            //Convert.ToString(hash[i], 16) 把一个整数变为16进制的字符 
            // 32位MD5，这里面进行了补位
            destString += System.Convert.ToString(hash[i], 16).PadLeft(2, '0');
        }
        destString = destString.PadLeft(32, '0');
        return destString;
    }

    /// <summary>
    /// 计算文件的MD5值
    /// </summary>
    public static string md5ByFile(string path)
    {
        try
        {
            using FileStream file = new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.ReadWrite);
            MD5 md5 = new MD5CryptoServiceProvider();
            // ComputeHash(Stream) reads from the current position to the end, so the file is
            // hashed without being loaded into memory whole.
            byte[] retVal = md5.ComputeHash(file);
            file.Close();
            md5.Clear();
            StringBuilder sb = new StringBuilder();
            for (int i = 0; i < retVal.Length; i++)
            {
                // Because this matches the string version's format, a string and a file holding
                // the same UTF-8 bytes give equal results.
                sb.Append(retVal[i].ToString("x2"));
            }
            string result = sb.ToString();
            sb.Clear();
            return result;
        }
        catch (Exception ex)
        {
            // Any failure, such as a missing file, is rethrown as a plain Exception that carries
            // only the original message text.
            throw new Exception("md5file() fail, error:" + ex.Message);
        }
    }
}
