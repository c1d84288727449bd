using System;
using System.Collections.Generic;

namespace DiskCardGame
{
    /// <summary>
    /// A scripted conversation: its speakers, the lines played the first time, and the line sets
    /// played on later repeats.
    /// </summary>
    [Serializable]
    public class DialogueEvent
    {
        /// <summary>
        /// Who says a line. Talking cards are found by the name: Stoat speaks through the card
        /// "Stoat_Talking".
        /// </summary>
        public enum Speaker
        {
            Single,
            Leshy,
            Stoat,
            Stinkbug,
            Wolf,
            AnglerTalkingCard,
            Magnificus,
            Grimora
        }

        [Serializable]
        public class Line
        {
            public string text = "";

            public Emotion emotion;

            public TextDisplayer.LetterAnimation letterAnimation;

            /// <summary>
            /// Index into the event's speakers.
            /// </summary>
            public int speakerIndex;

            public P03AnimationController.Face p03Face = P03AnimationController.Face.NoChange;

            /// <summary>
            /// A bracketed instruction run before the line, e.g. "[headAnim:laugh]"; empty for none.
            /// </summary>
            public string specialInstruction = "";
        }

        [Serializable]
        public class LineSet
        {
            public List<Line> lines = new List<Line>();
        }

        public string id;

        public List<Speaker> speakers = new List<Speaker>();

        public LineSet mainLines = new LineSet();

        public List<LineSet> repeatLines = new List<LineSet>();

        /// <summary>
        /// A negative index gives the main lines. Otherwise it picks a repeat set, the last one
        /// standing in for any higher index; an event without repeat sets plays its main lines
        /// again.
        /// </summary>
        public List<Line> GetLines(int repeatIndex)
        {
            if (repeatIndex < 0 || this.repeatLines.Count == 0)
            {
                return this.mainLines.lines;
            }
            return this.repeatLines[Math.Min(repeatIndex, this.repeatLines.Count - 1)].lines;
        }
    }
}
