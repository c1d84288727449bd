/*
 * Plays a command-line text segment line by line on a fixed set of rows, drawn either with
 * TextMeshPro texts or with PixelTexts. TextMeshPro is used whenever its list is non-empty. Each
 * step redraws the visible window of lines, clicks, and waits for a time taken from the segment's
 * speed curve. During that wait, holding Ctrl+C opens the linked CommandLineInterface and pauses
 * playback until it is disabled again. At the end the rows are cleared one by one and
 * PlayingSegment goes false.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using TMPro;

namespace DiskCardGame
{
    public class CommandLineTextDisplayer : ManagedBehaviour
    {
        public bool PlayingSegment { get; private set; }
        /// <summary>
        /// TextMeshPro rows take priority; the pixel-text list is only used when no TextMeshPro
        /// rows are assigned.
        /// </summary>
        private bool UsesTextMeshes => textMeshes != null && textMeshes.Count > 0;
        private int NumLineRenderers
        {
            get
            {
                if (UsesTextMeshes)
                    return textMeshes.Count;
                else
                    return pixelTexts.Count;
            }
        }

        private void Start()
        {
            if (playSegmentOnStart != null)
            {
                StartCoroutine(PlaySegment(playSegmentOnStart));
            }
        }

        public static void PlayCommandLineClickSound()
        {
            AudioController.Instance.PlaySound2D("command_line_click", MixerGroup.None, 0.05f, 0f, null, new AudioParams.Repetition(0.05f, ""), new AudioParams.Randomization(true), null, false);
        }

        public IEnumerator PlaySegment(CommandLineTextSegment segment)
        {
            // Callers can poll PlayingSegment to know when the whole segment, including the final
            // clearing, is done.
            PlayingSegment = true;
            if (UsesTextMeshes)
            {
                // All rows start fully transparent, so rows not yet reached stay invisible until a
                // line sets their color.
                textMeshes.ForEach(x => x.color = new Color(0f, 0f, 0f, 0f));
            }
            else
            {
                pixelTexts.ForEach(x => x.SetColor(new Color(0f, 0f, 0f, 0f)));
            }

            var lines = segment.GenerateFullLineList();
            for (int i = 0; i < lines.Count; i++)
            {
                // Once i reaches the renderer count, the window slides down so the newest line
                // stays on the last row.
                var scroll = Mathf.Max(i - NumLineRenderers + 1, 0);
                for (int j = Mathf.Min(i, NumLineRenderers - 1); j >= 0; j--)
                {
                    ApplyTextToLine(lines[j + scroll], j);
                }

                PlayCommandLineClickSound();

                // The curve is sampled at progress from 0 for the first line to 1 for the last,
                // and its value is the pause in seconds.
                float waitTime = segment.speedCurve.Evaluate((float)i / (lines.Count - 1));
                float timer = 0;
                while (timer < waitTime)
                {
                    if (commandLineInterface != null)
                    {
                        // Holding Ctrl+C opens the command line; the WaitUntil below then holds
                        // the segment until the interface disables itself, for example through
                        // "continue".
                        if (Input.GetKey(KeyCode.LeftControl) &&
                            Input.GetKey(KeyCode.C))
                        {
                            commandLineInterface.enabled = true;
                        }
                        yield return new WaitUntil(() => !commandLineInterface.enabled);
                    }
                    // The timer advances only by frame time, so time spent in the command line
                    // doesn't count toward this line's pause.
                    timer += Time.deltaTime;
                    yield return new WaitForEndOfFrame();
                }
            }
            // The rows are cleared from top to bottom, 0.02 seconds apart, with a click for each.
            for (int i = 0; i < NumLineRenderers; i++)
            {
                if (UsesTextMeshes)
                {
                    textMeshes[i].text = "";
                }
                else
                {
                    pixelTexts[i].SetText("", false);
                }
                PlayCommandLineClickSound();
                yield return new WaitForSeconds(0.02f);
            }
            PlayingSegment = false;
        }

        private void ApplyTextToLine(CommandLineTextSegment.Line line, int textRendererIndex)
        {
            if (UsesTextMeshes)
            {
                textMeshes[textRendererIndex].text = line.text;
            }
            else
            {
                pixelTexts[textRendererIndex].SetText(line.text, false);
            }
            // Lines without their own color get defaultColor, which also replaces the transparent
            // starting color.
            if (line.uniqueColor)
                SetRendererColor(line.colorOverride, textRendererIndex);
            else
                SetRendererColor(defaultColor, textRendererIndex);
        }

        private void SetRendererColor(Color c, int index)
        {
            if (UsesTextMeshes)
            {
                textMeshes[index].color = c;
            }
            else
            {
                pixelTexts[index].SetColor(c);
            }
        }

        [SerializeField]
        private CommandLineInterface commandLineInterface;

        [SerializeField]
        private List<TextMeshProUGUI> textMeshes;

        [SerializeField]
        private List<GBC.PixelText> pixelTexts;

        [SerializeField]
        private Color defaultColor;

        [SerializeField]
        private CommandLineTextSegment playSegmentOnStart;
    }
}
