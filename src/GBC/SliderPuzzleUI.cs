/*
 * Window for the slider puzzle: ConfigurePuzzle fills each track's sliders from puzzle data, and
 * the bell button scores the arrangement. SliderPuzzleCalculator gives a damage value. Damage of 5
 * or more plays the success count and hides the window with Solved set; lower damage counts up,
 * shakes, counts back down and re-enables the controls.
 */
using System.Collections;
using System.Collections.Generic;
using DiskCardGame;
using System;
using UnityEngine;
using GBC;

namespace GBC
{
    public class SliderPuzzleUI : GBCUIWindow
    {
        [SerializeField]
        private GameObject mainPanel;

        [SerializeField]
        private List<SliderPuzzleTrack> tracks;

        [SerializeField]
        private GenericUIButton bellButton;

        [SerializeField]
        private PixelNumeral damageText;

        public bool Solved { get; private set; }

        private void Start()
        {
            bellButton.OnButtonDown += OnBellPressed;
        }

        /// <summary>
        /// Needs at least as many tracks, and slider children per track, as the data lists.
        /// </summary>
        public void ConfigurePuzzle(SliderPuzzleInfo puzzleInfo)
        {
            for (int i = 0; i < puzzleInfo.tracks.Length; i++)
            {
                // Includes inactive children so hidden sliders can be reused.
                var sliders = tracks[i].GetComponentsInChildren<PixelSliderPuzzleSlider>(true);
                var data = puzzleInfo.tracks[i].sliders;
                tracks[i].Sliders.Clear();

                for (int j = 0; j < data.Length; j++)
                {
                    (tracks[i] as PixelSliderPuzzleTrack).ResetSliderPositions();

                    if (data[j] == null || data[j].empty)
                    {
                        sliders[j].gameObject.SetActive(false);
                        // A null placeholder keeps each track's slider list aligned with the data
                        // indices.
                        tracks[i].Sliders.Add(null);
                    }
                    else
                    {
                        sliders[j].gameObject.SetActive(true);
                        sliders[j].DisplaySliderInfo(data[j]);
                        sliders[j].CardInfo = data[j].cardInfo;
                        tracks[i].Sliders.Add(sliders[j]);
                    }
                }
                // Called once per track, after all its sliders are assigned.
                tracks[i].AssignTrackToSliders();
            }
        }

        protected override void OnShow()
        {
            Solved = false;
            mainPanel.SetActive(true);
            ShowDamage(0, playSound: false);
            bellButton.SetEnabled(true);
            bellButton.ResetSprite();
            tracks.ForEach(x => x.SetSlidersEnabled(true));
        }

        protected override void OnHideEnd()
        {
            mainPanel.SetActive(false);
        }

        private void OnBellPressed(MainInputInteractable button)
        {
            AudioController.Instance.PlaySound2D("toneless_ring", MixerGroup.None, 0.5f, 0f, new AudioParams.Pitch(0.9f));
            int damage = SliderPuzzleCalculator.CalculateDamage(tracks);
            // The count animation stops at 5 even when the damage is higher.
            if (damage >= 5)
            {
                StartCoroutine(ShowCorrectSolution());
            }
            else
            {
                StartCoroutine(ShowIncorrectSolution(damage));
            }
        }

        private IEnumerator ShowCorrectSolution()
        {
            bellButton.SetEnabled(false);
            tracks.ForEach(x => x.SetSlidersEnabled(false));
            yield return new WaitForSeconds(0.05f);

            yield return ShowSlotsAttacking();
            for (int i = 0; i < 5; i++)
            {
                ShowDamage(i + 1);
                yield return new WaitForSeconds(0.05f);
            }

            yield return new WaitForSeconds(0.15f);
            bellButton.SetEnabled(true);
            Solved = true;
            StartCoroutine(HideSequence());
        }

        private IEnumerator ShowIncorrectSolution(int damage)
        {
            bellButton.SetEnabled(false);
            tracks.ForEach(x => x.SetSlidersEnabled(false));
            yield return new WaitForSeconds(0.05f);

            yield return ShowSlotsAttacking();
            for (int i = 0; i < damage; i++)
            {
                ShowDamage(i + 1);
                yield return new WaitForSeconds(0.05f);
            }

            yield return new WaitForSeconds(0.5f);
            ShakeAll();

            // Counts back down to 0 inclusive before restoring the controls.
            for (int i = damage; i >= 0; i--)
            {
                ShowDamage(i);
                yield return new WaitForSeconds(0.05f);
            }

            tracks.ForEach(x => x.SetSlidersEnabled(true));
            bellButton.SetEnabled(true);
            bellButton.ResetSprite();
            ShowDamage(0, playSound: false);
        }

        private void ShowDamage(int damage, bool playSound = true)
        {
            damageText.DisplayValue(damage);
            if (playSound)
            {
                // Pitch rises 0.1 per point; damage 5 plays at 0.8 + 0.5 = 1.3.
                AudioController.Instance.PlaySound2D("chipBlip4", MixerGroup.GBCSFX, 1f, 0f, new AudioParams.Pitch(0.8f + 0.1f * (float)damage));
            }
        }

        private IEnumerator ShowSlotsAttacking()
        {
            foreach (SliderPuzzleTrack track in this.tracks)
            {
                yield return track.ShowAttack();
                // Each track's attack finishes before its sound; the third track plays at 0.8 +
                // 0.1 × 2 = 1.0.
                AudioController.Instance.PlaySound2D("crunch_blip", MixerGroup.GBCSFX, 0.4f, 0f, new AudioParams.Pitch(0.8f + 0.1f * (float)this.tracks.IndexOf(track)));
            }
            yield break;
        }
    }
}
