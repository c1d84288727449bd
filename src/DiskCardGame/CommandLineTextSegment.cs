/*
 * Holds an editable list of command-line lines plus a speed curve, and expands them into the final
 * list of lines to display. Each text is translated, and lines marked for percent progress become
 * several lines with rising percentages. The expanded lines are new objects, so the stored list is
 * never changed.
 */
using System.Collections.Generic;
using UnityEngine;
using Sirenix.OdinInspector;

namespace DiskCardGame
{
    [CreateAssetMenu(fileName = "CommandLineText", menuName = "CommandLine/TextSegment", order = 0)]
    public class CommandLineTextSegment : ScriptableObject
    {
        [System.Serializable]
        public class Line
        {
            [TextArea]
            public string text;

            public bool uniqueColor;
            [ShowIf("uniqueColor", true)]
            public Color colorOverride;

            /// <summary>
            /// When set, the line expands into numPercentChunks copies showing rising percentages;
            /// zero chunks gives no lines.
            /// </summary>
            public bool percentProgress;
            [ShowIf("percentProgress", true)]
            public int numPercentChunks;
        }

        public AnimationCurve speedCurve;

        [SerializeField]
        private List<Line> lines;

        /// <summary>
        /// Called by CommandLineTextDisplayer before playback; the percentages are random, so each
        /// call can give different text.
        /// </summary>
        public List<Line> GenerateFullLineList()
        {
            List<Line> result = new List<Line>();
            foreach (var line in lines)
            {
                // Translation happens once per source line, before any expansion.
                var translatedText = Localization.Translate(line.text);
                if (line.percentProgress)
                {
                    for (int i = 0; i < line.numPercentChunks; i++)
                    {
                        var addLine = new Line();
                        // Chunk i shows 100/n·i plus up to 5 at random, to one decimal: with 4
                        // chunks the values start near 0, 25, 50 and 75, giving text like "Loading
                        // - 27.3%".
                        addLine.text = translatedText + $" - {(100f / line.numPercentChunks * i + Random.value * 5f).ToString("0.0")}%";
                        addLine.uniqueColor = line.uniqueColor;
                        addLine.colorOverride = line.colorOverride;
                        result.Add(addLine);
                    }
                }
                else
                {
                    var addLine = new Line();
                    addLine.text = translatedText;
                    addLine.uniqueColor = line.uniqueColor;
                    addLine.colorOverride = line.colorOverride;
                    result.Add(addLine);
                }
            }
            return result;
        }
    }
}
