/*
 * Holds the sliders of one puzzle column as a list indexed by slot, with null marking an empty
 * slot, and moves them one slot at a time. A move updates the list and tweens the slider to its
 * new height, with all sliders disabled until the tween ends. When saveId is positive, the move
 * also records every occupied slot index in a per-scene save entry. Start links the sliders back
 * to this track and restores a saved layout if one exists.
 */
using Pixelplacement;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace DiskCardGame
{
	public class SliderPuzzleTrack : ManagedBehaviour
	{
		public class SaveState
		{
			public string id = "";

			public List<int> sliderPositions = new List<int>();
		}

		[SerializeField]
		protected List<SliderPuzzleSlider> sliders = new List<SliderPuzzleSlider>();

		[SerializeField]
		private float slotSpacing;

		[SerializeField]
		private int saveId;

		private SaveState saveState;

		public List<SliderPuzzleSlider> Sliders => sliders;

		private string SaveId => SceneLoader.ActiveSceneName + "_" + saveId;

		private void Start()
		{
			AssignTrackToSliders();
			TryLoadSaveState();
		}

		public void SetSlidersEnabled(bool slidersEnabled)
		{
			foreach (SliderPuzzleSlider slider in sliders)
			{
				if (slider != null)
				{
					slider.SetMovementEnabled(slidersEnabled);
				}
			}
		}

		public void WiggleSliders()
		{
			foreach (SliderPuzzleSlider slider in sliders)
			{
				if (slider != null)
				{
					slider.Wiggle();
				}
			}
		}

		public IEnumerator ShowAttack()
		{
			if (sliders[2] != null)
			{
				sliders[2].AttackAnimation();
				yield return new WaitForSeconds(0.1f);
			}
		}

		public void MoveSlider(SliderPuzzleSlider slider, bool up)
		{
			// Moving up lowers the index, for example from slot 2 to slot 1. Because height falls
			// by slotSpacing per slot, a positive slotSpacing leaves the slider higher.
			int targetIndex = sliders.IndexOf(slider) + (up ? (-1) : 1);
			MoveSliderToPosition(slider, targetIndex, immediate: false);
			// IndexOf still finds the old slot here. That slot is cleared before the target is
			// filled, so the slider occupies exactly one slot.
			sliders[sliders.IndexOf(slider)] = null;
			sliders[targetIndex] = slider;
			UpdateSliderColor(slider);
			TrySaveState();
		}

		public bool CanMoveSlider(SliderPuzzleSlider slider, bool up)
		{
			// A target outside the list or an occupied slot blocks the move.
			int index = sliders.IndexOf(slider) + (up ? (-1) : 1);
			if (index >= 0 && index < sliders.Count)
			{
				return sliders[index] == null;
			}
			return false;
		}

		public void AssignTrackToSliders()
		{
			foreach (SliderPuzzleSlider slider in sliders)
			{
				if (slider != null)
				{
					slider.Track = this;
					UpdateSliderColor(slider);
				}
			}
		}

		protected virtual void UpdateSliderColor(SliderPuzzleSlider slider)
		{
		}

		protected void MoveSliderToPosition(SliderPuzzleSlider slider, int position, bool immediate)
		{
			// Only the Y coordinate changes: slot n sits n × slotSpacing below the track's origin.
			Vector3 sliderPosition = new Vector3(slider.transform.position.x, base.transform.position.y - slotSpacing * position, slider.transform.position.z);
			if (immediate)
			{
				slider.transform.position = sliderPosition;
				return;
			}
			// All sliders are disabled during the 0.1-second tween, which blocks overlapping
			// moves, and re-enabled when it completes.
			SetSlidersEnabled(slidersEnabled: false);
			Tween.Position(slider.transform, sliderPosition, 0.1f, 0f, Tween.EaseOut, Tween.LoopType.None, null, delegate
			{
				SetSlidersEnabled(slidersEnabled: true);
			});
		}

		private void TryLoadSaveState()
		{
			// A track without a positive saveId never loads or saves.
			if (saveId <= 0)
			{
				return;
			}
			saveState = SaveManager.SaveFile.sliderTrackStates.Find((SaveState x) => x.id == SaveId);
			if (saveState == null)
			{
				// On the first visit, an entry is created and filled with the current layout at
				// once.
				saveState = new SaveState();
				saveState.id = SaveId;
				SaveManager.SaveFile.sliderTrackStates.Add(saveState);
				TrySaveState();
				return;
			}
			// The restored list has four slots, so saved positions must fall between 0 and 3
			// whatever the serialized list's length.
			List<SliderPuzzleSlider> restoredSliders = new List<SliderPuzzleSlider>
			{
				null,
				null,
				null,
				null
			};
			int savedPositionIndex = 0;
			for (int i = 0; i < sliders.Count; i++)
			{
				if (sliders[i] != null && savedPositionIndex < saveState.sliderPositions.Count)
				{
					// Occupied sliders are matched to saved positions in list order. For example,
					// saved positions [1, 3] put the first slider in slot 1 and the second in slot
					// 3.
					restoredSliders[saveState.sliderPositions[savedPositionIndex]] = sliders[i];
					MoveSliderToPosition(sliders[i], saveState.sliderPositions[savedPositionIndex], immediate: true);
					savedPositionIndex++;
				}
			}
			// Any slider left without a saved position is dropped from the list.
			sliders = restoredSliders;
		}

		private void TrySaveState()
		{
			if (saveId > 0 && saveState != null)
			{
				saveState.sliderPositions.Clear();
				foreach (SliderPuzzleSlider slider in sliders)
				{
					if (slider != null)
					{
						// Positions are written in slot order, which is the order in which loading
						// consumes them.
						saveState.sliderPositions.Add(sliders.IndexOf(slider));
					}
				}
			}
		}
	}
}
