using System;
using System.Text;

namespace DiskCardGame
{
    /// <summary>
    /// A simple symmetric cipher: the UTF-8 bytes of the text are XORed with the repeated UTF-8
    /// bytes of the key, and the result is written as Base64. Decrypting with the same key gives
    /// the text back; another key gives other text.
    /// </summary>
    public static class SimpleCryptoUtil
    {
        /// <summary>
        /// With an empty key the text is returned unchanged.
        /// </summary>
        public static string Encrypt(string text, string key)
        {
            if (string.IsNullOrEmpty(key))
            {
                return text;
            }
            byte[] bytes = SimpleCryptoUtil.Xor(Encoding.UTF8.GetBytes(text), Encoding.UTF8.GetBytes(key));
            return Convert.ToBase64String(bytes);
        }

        /// <summary>
        /// Text that is not Base64, or an empty key, is returned unchanged.
        /// </summary>
        public static string Decrypt(string text, string key)
        {
            if (string.IsNullOrEmpty(key))
            {
                return text;
            }
            byte[] bytes;
            try
            {
                bytes = Convert.FromBase64String(text);
            }
            catch (FormatException)
            {
                return text;
            }
            return Encoding.UTF8.GetString(SimpleCryptoUtil.Xor(bytes, Encoding.UTF8.GetBytes(key)));
        }

        private static byte[] Xor(byte[] data, byte[] key)
        {
            byte[] result = new byte[data.Length];
            for (int i = 0; i < data.Length; i++)
            {
                result[i] = (byte)(data[i] ^ key[i % key.Length]);
            }
            return result;
        }
    }
}
