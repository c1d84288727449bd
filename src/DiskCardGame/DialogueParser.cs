using System.Collections.Generic;
using System.Globalization;
using UnityEngine;

namespace DiskCardGame
{
    /// <summary>
    /// Reads the bracketed codes in dialogue text, such as "[c:bR]" (colour, "[c:]" back to the
    /// default), "[v:0]" (the first variable string), "[w:0.5]" (a wait) or "[e:Anger]" (an
    /// emotion).
    /// </summary>
    public static class DialogueParser
    {
        private const string VARIABLE_KEY = "v";

        private const string COLOR_KEY = "c";

        /// <summary>
        /// The code starting at index, brackets included, or an empty string when no code starts
        /// there.
        /// </summary>
        public static string GetDialogueCode(string message, int index)
        {
            if (index < message.Length && message[index] == '[')
            {
                int end = message.IndexOf(']', index);
                if (end > index)
                {
                    return message.Substring(index, end - index + 1);
                }
            }
            return "";
        }

        /// <summary>
        /// The value after "key:" in a code: "[anim:laugh]" with key "anim" gives "laugh". Empty
        /// when the code has no value for the key.
        /// </summary>
        public static string GetStringValue(string code, string key)
        {
            int start = code.IndexOf(key + ":");
            if (start < 0)
            {
                return "";
            }
            start += key.Length + 1;
            int end = code.IndexOf(']', start);
            if (end < 0)
            {
                end = code.Length;
            }
            return code.Substring(start, end - start);
        }

        /// <summary>
        /// The value as a number, or 0 when it is missing or not a number.
        /// </summary>
        public static float GetFloatValue(string code, string key)
        {
            float value;
            if (float.TryParse(GetStringValue(code, key), NumberStyles.Float, CultureInfo.InvariantCulture, out value))
            {
                return value;
            }
            return 0f;
        }

        /// <summary>
        /// The colour a "[c:...]" code names, or defaultColor for "[c:]" and unknown names.
        /// </summary>
        public static Color GetColorFromCode(string code, Color defaultColor)
        {
            Color color;
            if (TryGetNamedColor(GetStringValue(code, COLOR_KEY), out color))
            {
                return color;
            }
            return defaultColor;
        }

        /// <summary>
        /// The message with every part from startToken to the next endToken removed:
        /// "A [c:bR]red[c:] word" gives "A red word".
        /// </summary>
        public static string GetUnformattedMessage(string message, string startToken, string endToken)
        {
            string result = message;
            int start = result.IndexOf(startToken);
            while (start >= 0)
            {
                int end = result.IndexOf(endToken, start + startToken.Length);
                if (end < 0)
                {
                    break;
                }
                result = result.Remove(start, end + endToken.Length - start);
                start = result.IndexOf(startToken);
            }
            return result;
        }

        /// <summary>
        /// Turns a message into display text: "[v:N]" becomes variableStrings[N], colour codes
        /// become rich-text colour tags, and every other code is dropped.
        /// </summary>
        public static string ParseDialogueCodes(string message, string[] variableStrings)
        {
            string result = "";
            bool colorOpen = false;
            int index = 0;
            while (index < message.Length)
            {
                string code = GetDialogueCode(message, index);
                if (string.IsNullOrEmpty(code))
                {
                    result += message[index];
                    index++;
                    continue;
                }
                index += code.Length;
                if (code.StartsWith("[" + VARIABLE_KEY + ":"))
                {
                    int variableIndex = (int)GetFloatValue(code, VARIABLE_KEY);
                    if (variableStrings != null && variableIndex < variableStrings.Length)
                    {
                        result += variableStrings[variableIndex];
                    }
                }
                else if (code.StartsWith("[" + COLOR_KEY + ":"))
                {
                    if (colorOpen)
                    {
                        result += "</color>";
                        colorOpen = false;
                    }
                    Color color;
                    if (TryGetNamedColor(GetStringValue(code, COLOR_KEY), out color))
                    {
                        result += "<color=#" + ColorUtility.ToHtmlStringRGBA(color) + ">";
                        colorOpen = true;
                    }
                }
            }
            if (colorOpen)
            {
                result += "</color>";
            }
            return result;
        }

        private static bool TryGetNamedColor(string colorName, out Color color)
        {
            color = default(Color);
            if (string.IsNullOrEmpty(colorName))
            {
                return false;
            }
            GameColors colors = GameColors.Instance;
            Dictionary<string, Color> namedColors = new Dictionary<string, Color>
            {
                { "R", colors.red },
                { "bR", colors.brightRed },
                { "bG", colors.brightGold },
                { "bSG", colors.brightSeafoam },
                { "dSG", colors.darkSeafoam },
                { "brnO", colors.brownOrange },
                { "dB", colors.darkBlue },
                { "dlGr", colors.darkLimeGreen },
                { "gray", colors.gray }
            };
            return namedColors.TryGetValue(colorName, out color);
        }
    }
}
