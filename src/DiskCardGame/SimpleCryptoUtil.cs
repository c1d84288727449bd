namespace DiskCardGame
{
    /// <summary>
    /// Stand-in: the game's own cipher hides its own text and is not written here. Encrypt and
    /// Decrypt hand the text back unchanged, whatever the key.
    /// </summary>
    public static class SimpleCryptoUtil
    {
        public static string Encrypt(string text, string key)
        {
            return text;
        }

        public static string Decrypt(string text, string key)
        {
            return text;
        }
    }
}
