// Stand-in for UnityEngine.UI.Text: holds the string, font and size it is given; its line data comes from the
// plain TextGenerator (lines break at '\n').
namespace UnityEngine.UI
{
    public class Text : MaskableGraphic
    {
        public string text { get; set; } = "";

        public Font font { get; set; }

        public int fontSize { get; set; } = 14;

        public TextGenerator cachedTextGenerator => new TextGenerator(text);
    }
}
