// Stand-in for TMPro.TMP_Text: the base of the add-on's text components. It holds the text, font,
// font material and size limit; nothing is laid out or drawn.
using UnityEngine;
using UnityEngine.UI;

namespace TMPro
{
    public abstract class TMP_Text : MaskableGraphic
    {
        private Material m_fontMaterial;

        public virtual string text { get; set; } = "";

        public TMP_FontAsset font { get; set; }

        public float fontSizeMax { get; set; } = 72f;

        /// <summary>
        /// This text's own material instance, made on first use and kept, so tweens and property
        /// changes on it stay on this text.
        /// </summary>
        public Material fontMaterial
        {
            get
            {
                if (m_fontMaterial == null)
                {
                    m_fontMaterial = new Material();
                }
                return m_fontMaterial;
            }
            set
            {
                m_fontMaterial = value;
            }
        }

        public void SetText(string sourceText, bool syncTextInputBox = true)
        {
            text = sourceText;
        }
    }
}
