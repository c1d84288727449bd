using System.Collections.Generic;
using GBC;
using UnityEngine;

namespace Tests.Pixel
{
    /// <summary>
    /// The player at the pixel text box: notes each message once its typing ends and reads on
    /// with Select (never while a two-choice prompt waits).
    /// </summary>
    public class TextBoxReader
    {
        public List<string> Messages = new List<string>();

        private string lastShown;

        public static bool Shown(TextBox box)
        {
            return box != null && EngineTestAccess.Get<GameObject>(box, "boxParent").activeSelf;
        }

        /// <summary>
        /// What the player reads: the text without its colour tags.
        /// </summary>
        public static string Plain(string text)
        {
            return System.Text.RegularExpressions.Regex.Replace(text, "<[^>]*>", "");
        }

        /// <summary>
        /// Called before each frame.
        /// </summary>
        public void Step(TextBox box)
        {
            if (box == null)
            {
                return;
            }
            PixelSequentialText text = EngineTestAccess.Get<PixelSequentialText>(box, "text");
            string shown = Plain(EngineTestAccess.Get<PixelText>(text, "pixelText").Text);
            bool done = Shown(box) && !text.PlayingMessage && shown.Length > 0;
            if (done && shown != lastShown)
            {
                Messages.Add(shown);
            }
            lastShown = done ? shown : null;
            bool prompt = EngineTestAccess.Get<GameObject>(box, "promptParent").activeSelf;
            if (Shown(box) && !prompt && !Input.GetKey(KeyCode.Return))
            {
                Input.TapKey(KeyCode.Return);
            }
        }
    }
}
