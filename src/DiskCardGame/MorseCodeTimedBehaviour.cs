/*
 * The signal is built from message on the first tick and then kept, so later edits to message have
 * no effect; each tick emits one entry and steps the index, wrapping at the end. BuildSignal turns
 * the text into one flat list of on/off units, with GetCode mapping each character to its dots and
 * dashes and AddUnits appending runs of equal units.
 */
using System.Collections.Generic;
using UnityEngine;

namespace DiskCardGame
{
    /// <summary>
    /// Sends the message in Morse code, one time unit per timer tick, over and over: a dot is 1
    /// unit on, a dash 3 on, with 1 unit off inside a letter, 3 between letters and 7 between
    /// words (and before the message repeats). Each tick passes the new on/off state to
    /// OnMessageAdvanced. Characters without a Morse code are skipped.
    /// </summary>
    public abstract class MorseCodeTimedBehaviour : TimedBehaviour
    {
        protected abstract void OnMessageAdvanced(bool on);

        protected override void OnTimerReached()
        {
            if (this.signal == null)
            {
                this.signal = MorseCodeTimedBehaviour.BuildSignal(this.message);
            }
            // A message with no codable characters, such as an empty or all-space one, gives an
            // empty signal; returning here also keeps the modulo below from dividing by zero.
            if (this.signal.Count == 0)
            {
                return;
            }
            this.OnMessageAdvanced(this.signal[this.signalIndex]);
            // With the 12-unit signal for "A", index 11 wraps back to 0.
            this.signalIndex = (this.signalIndex + 1) % this.signal.Count;
        }

        private static List<bool> BuildSignal(string message)
        {
            List<bool> signal = new List<bool>();
            // Runs of spaces give empty words, which add nothing because wordHasLetters stays
            // false.
            foreach (string word in message.ToUpperInvariant().Split(' '))
            {
                bool wordHasLetters = false;
                foreach (char c in word)
                {
                    string code = MorseCodeTimedBehaviour.GetCode(c);
                    if (code == null)
                    {
                        continue;
                    }
                    // The 3-unit gap goes only between letters that have a code, so skipped
                    // characters leave no gap.
                    if (wordHasLetters)
                    {
                        MorseCodeTimedBehaviour.AddUnits(signal, false, 3);
                    }
                    wordHasLetters = true;
                    for (int i = 0; i < code.Length; i++)
                    {
                        if (i > 0)
                        {
                            MorseCodeTimedBehaviour.AddUnits(signal, false, 1);
                        }
                        // For "A" (".-") this adds on, off, on, on, on; the end of the word then
                        // adds 7 off, 12 units in all.
                        MorseCodeTimedBehaviour.AddUnits(signal, true, (code[i] == '-') ? 3 : 1);
                    }
                }
                if (wordHasLetters)
                {
                    MorseCodeTimedBehaviour.AddUnits(signal, false, 7);
                }
            }
            return signal;
        }

        private static void AddUnits(List<bool> signal, bool on, int units)
        {
            for (int i = 0; i < units; i++)
            {
                signal.Add(on);
            }
        }

        private static string GetCode(char c)
        {
            // Lowercase letters were already uppercased by BuildSignal; any other character falls
            // outside both ranges and gets null.
            int letterIndex = c - 'A';
            if (letterIndex >= 0 && letterIndex < LETTER_CODES.Length)
            {
                return LETTER_CODES[letterIndex];
            }
            int digitIndex = c - '0';
            if (digitIndex >= 0 && digitIndex < DIGIT_CODES.Length)
            {
                return DIGIT_CODES[digitIndex];
            }
            return null;
        }

        private static readonly string[] LETTER_CODES = new string[]
        {
            ".-", "-...", "-.-.", "-..", ".", "..-.", "--.", "....", "..", ".---", "-.-", ".-..", "--",
            "-.", "---", ".--.", "--.-", ".-.", "...", "-", "..-", "...-", ".--", "-..-", "-.--", "--.."
        };

        private static readonly string[] DIGIT_CODES = new string[]
        {
            "-----", ".----", "..---", "...--", "....-", ".....", "-....", "--...", "---..", "----."
        };

        [SerializeField]
        private string message = "";

        private List<bool> signal;

        private int signalIndex;
    }
}
