// Stand-in for UnityEngine.TextGenerator and UILineInfo: line data of a UI Text. Lines break only at '\n' (no
// word wrap is measured) and every character counts as shown.
using System.Collections.Generic;

namespace UnityEngine
{
    public struct UILineInfo
    {
        public int startCharIdx;
    }

    public sealed class TextGenerator
    {
        private readonly string text;

        internal TextGenerator(string text)
        {
            this.text = text ?? "";
        }

        public int characterCount => text.Length;

        public int lineCount => lines.Count;

        public IList<UILineInfo> lines
        {
            get
            {
                List<UILineInfo> result = new List<UILineInfo> { new UILineInfo { startCharIdx = 0 } };
                for (int i = 0; i < text.Length; i++)
                {
                    if (text[i] == '\n')
                    {
                        result.Add(new UILineInfo { startCharIdx = i + 1 });
                    }
                }
                return result;
            }
        }
    }
}
