/*
 * Computes the 32-bit Jenkins one-at-a-time hash over a byte array, a string or a StringBuilder,
 * using the same mixing steps in each overload. The string and StringBuilder versions feed each
 * UTF-16 char value, so they match the byte version only when every char is below 256, e.g. "A"
 * and new byte[] { 65 }.
 */
using System.Text;


public static class JenkinsHash
{
    public static uint Generate(byte[] data, int length = -1)    // http://en.wikipedia.org/wiki/Jenkins_hash_function
    {
        uint hash = 0;

        // A negative length hashes the whole array, while a length beyond data.Length throws
        // IndexOutOfRangeException.
        if (length < 0)
        {
            length = data.Length;
        }

        for (int i = 0; i < length; i++)
        {
            // Arithmetic wraps modulo 2^32; for the single byte 1 this round goes 1, then 1025,
            // then 1025 ^ 16 = 1041.
            hash += data[i];
            hash += (hash << 10);
            hash ^= (hash >> 6);
        }

        // Final mixing after the loop; an empty input keeps hash at 0 and returns 0.
        hash += (hash << 3);
        hash ^= (hash >> 11);
        hash += (hash << 15);

        return hash;
    }

    public static uint Generate(string str)    // http://en.wikipedia.org/wiki/Jenkins_hash_function
    {
        uint hash = 0;

        for (int i = 0; i < str.Length; i++)
        {
            hash += str[i];
            hash += (hash << 10);
            hash ^= (hash >> 6);
        }

        hash += (hash << 3);
        hash ^= (hash >> 11);
        hash += (hash << 15);

        return hash;
    }

    public static uint Generate(StringBuilder sb)    // http://en.wikipedia.org/wiki/Jenkins_hash_function
    {
        uint hash = 0;

        for (int i = 0; i < sb.Length; i++)
        {
            hash += sb[i];
            hash += (hash << 10);
            hash ^= (hash >> 6);
        }

        hash += (hash << 3);
        hash ^= (hash >> 11);
        hash += (hash << 15);

        return hash;
    }
}
