/*
 * Shows a varying number of clickable teeth on a skull, each of which can be pulled off for one
 * unit of currency. At Start the template tooth objects are hidden and one clone is spawned per
 * tooth counted in RunState.Run.skullTeeth, each under its template's parent. Clicking a clone
 * flings it away with two tweens, and when the second tween ends the tooth moves from the
 * skullTeeth count to currency. RefreshTeeth destroys the current clones, rolls a new count and
 * respawns, which keeps the saved count and the visible clones in step.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Pixelplacement;

namespace DiskCardGame
{
    public class FreeTeethSkull : Singleton<FreeTeethSkull>
    {
        [SerializeField]
        private List<GenericMainInputInteractable> teethObjects;

        /// <summary>
        /// Clones made by SpawnTeeth; clicked teeth destroy their own objects, so entries may be
        /// destroyed and compare equal to null by the time RefreshTeeth runs.
        /// </summary>
        private List<GenericMainInputInteractable> spawnedTeeth = new List<GenericMainInputInteractable>();

        private const int MAX_TEETH = 5;

        private void Start()
        {
            teethObjects.ForEach(delegate(GenericMainInputInteractable x)
            {
                x.gameObject.SetActive(false);
            });
            SpawnTeeth();
        }

        public static int GetRandomNumTeeth()
        {
            // The integer overload excludes the upper bound, so the result is 1 to 5.
            return UnityEngine.Random.Range(1, 6);
        }

        public void RefreshTeeth()
        {
            spawnedTeeth.ForEach(delegate(GenericMainInputInteractable x)
            {
                if (x != null)
                {
                    UnityEngine.Object.Destroy(x.gameObject);
                }
            });
            spawnedTeeth.Clear();
            RunState.Run.skullTeeth = GetRandomNumTeeth();
            SpawnTeeth();
        }

        private void SpawnTeeth()
        {
            // skullTeeth indexes teethObjects directly, so it must not exceed the number of
            // templates.
            for (int i = 0; i < RunState.Run.skullTeeth; i++)
            {
                GameObject tooth = UnityEngine.Object.Instantiate(teethObjects[i].gameObject, teethObjects[i].transform.parent);
                tooth.SetActive(true);
                GenericMainInputInteractable toothInteractable = tooth.GetComponent<GenericMainInputInteractable>();
                toothInteractable.CursorSelectStarted += delegate(MainInputInteractable m)
                {
                    OnToothClicked(m.transform);
                };
                spawnedTeeth.Add(toothInteractable);
            }
        }

        private void OnToothClicked(Transform t)
        {
            AudioController.Instance.PlaySound3D("sharp_object_up#1", MixerGroup.ExplorationBGM, t.position, 1f, 0f, new AudioParams.Pitch(AudioParams.Pitch.Variation.Small));
            // Detaching it from the skull's hierarchy lets it fly off on its own while the
            // templates and other clones stay put.
            t.transform.parent = null;
            // Disabling the tooth stops a second click from starting another fling and counting
            // the same tooth twice.
            t.GetComponent<MainInputInteractable>().SetEnabled(enabled: false);
            Tween.Position(t, t.position + new Vector3(0.5f, 0.25f, -0.25f), 0.25f, 0f, Tween.EaseOut, Tween.LoopType.None, null, null, obeyTimescale: false);
            // Starts after the 0.25 s delay, when the first tween has ended; the target is
            // computed now from the starting position, not from where the first tween ends.
            Tween.Position(t, t.position + new Vector3(-3f, -0.5f, -0.5f), 0.1f, 0.25f, Tween.EaseIn, Tween.LoopType.None, null, delegate
            {
                RunState.Run.skullTeeth--;
                RunState.Run.currency++;
                AudioController.Instance.PlaySound3D("metal_drop", MixerGroup.ExplorationSFX, t.position, 0.6f, 0f, new AudioParams.Pitch(0.7f), null, new AudioParams.Randomization(true));
                UnityEngine.Object.Destroy(t.gameObject);
            }, obeyTimescale: false);
        }
    }
}
