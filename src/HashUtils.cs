using System.Collections.Generic;
using System.Text;
using System.Security.Cryptography;


/// <summary>
/// Hash helpers. The XOR hashes ignore order, and equal elements cancel out in pairs: XORHash(a, a)
/// is 0.
/// </summary>
public static class HashUtils
{
    /// <summary>
    /// Get XOR hash code from object array
    /// </summary>
    /// <param name="values"></param>
    /// <returns></returns>
    public static int XORHash(params object[] values)
    {
        // An empty input gives 0. A null element throws NullReferenceException on GetHashCode.
        int result = 0;

        foreach (object o in values)
        {
            result ^= o.GetHashCode();
        }

        return result;
    }

    /// <summary>
    /// Get XOR hash code from IEnumerable
    /// </summary>
    /// <param name="values"></param>
    /// <returns></returns>
    public static int XORHash<T>(IEnumerable<T> values)
    {
        int result = 0;

        foreach (T x in values)
        {
            result ^= x.GetHashCode();
        }

        return result;
    }

    /// <summary>
    /// Get MD5 hash from input string
    /// </summary>
    /// <param name="inputStr"></param>
    /// <returns></returns>
    public static string MD5Hash(string inputStr)
    {
        // Returns 32 lowercase hex characters, two per byte of the 16-byte MD5 digest. The input
        // is encoded as UTF-8 first.
        StringBuilder strbuild = new StringBuilder();
        MD5CryptoServiceProvider md5Obj = new MD5CryptoServiceProvider();
        byte[] bytesToHash = Encoding.UTF8.GetBytes(inputStr);
        bytesToHash = md5Obj.ComputeHash(bytesToHash);
        md5Obj.Clear();

        for (int counter = 0; counter < bytesToHash.Length; counter++)
        {
            strbuild.Append(bytesToHash[counter].ToString("x2"));
        }

        return strbuild.ToString();
    }
}
