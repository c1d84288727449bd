// Stand-in for UnityEngine.TextAsset: the text of a file under Resources/.
namespace UnityEngine
{
    public class TextAsset : Object
    {
        private readonly byte[] data;

        public TextAsset(string text)
        {
            data = System.Text.Encoding.UTF8.GetBytes(text ?? string.Empty);
        }

        internal TextAsset(byte[] bytes)
        {
            data = bytes;
        }

        public string text => System.Text.Encoding.UTF8.GetString(data).TrimStart('\uFEFF');
    }
}
