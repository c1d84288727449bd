/*
 * Lets the player pick a chapter and restarts the game from it. Selecting a chapter stores its
 * index and, while the exit button is visible, opens a confirm prompt; otherwise it confirms at
 * once. Confirming replaces the save file, sets the game phase for the chapter, restores the
 * completed perma-saved story events, achievements and GBC cards from the old save, writes the
 * file and loads the game.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using TMPro;

namespace DiskCardGame
{
	public class ChapterSelectMenu : ManagedBehaviour
	{
		/// <summary>
		/// Only non-English languages get the translated prompt text; English keeps the text set on
		/// the component.
		/// </summary>
		private void Start()
		{
			if (Localization.CurrentLanguage != Language.English)
			{
				confirmPromptText.text = Localization.TranslateWithID("OPTIONSUI_VALUE_953");
			}
		}

		public void DisableExitButton()
		{
			exitButton.SetActive(false);
		}

		public void OnChapterSelected(int chapter)
		{
			currentSelectedChapter = chapter;
			// The exit button's visibility chooses the flow: once DisableExitButton hides it, a
			// selection skips the prompt and confirms immediately.
			if (exitButton.activeSelf)
			{
				this.confirmPrompt.SetActive(true);
				AudioController.Instance.PlaySound2D("videocam_jumpback", MixerGroup.VideoCam, 0.5f, 0f, null, null, null, null, false);
				return;
			}
			OnChapterConfirmed();
		}

		
		public void OnSelectCancelled()
		{
			AudioController.Instance.PlaySound2D("videocam_negate", MixerGroup.VideoCam, 0.5f, 0f, null, null, null, null, false);
			this.confirmPrompt.SetActive(false);
		}

		
		public void OnChapterConfirmed()
		{
			// An existing FinaleDeletionWindowManager object is destroyed before the save is
			// rebuilt.
			if (FinaleDeletionWindowManager.instance != null)
			{
				UnityEngine.Object.Destroy(FinaleDeletionWindowManager.instance.gameObject);
			}
			// Completed perma-saved events are gathered before CreateNewSaveFile so they can be
			// marked completed again on the new save.
			List<StoryEvent> playtestEvents = new List<StoryEvent>();
			foreach (StoryEvent storyEvent in StoryEventsData.PermaSavedStoryEvents)
			{
				if (StoryEventsData.EventCompleted(storyEvent))
				{
					playtestEvents.Add(storyEvent);
				}
			}
			// These lists are read from the save file before CreateNewSaveFile runs, so they can
			// be put back on the new save below.
			var savedAchievements = SaveManager.SaveFile.unlockedAchievements;
			var savedGbcCards = SaveManager.SaveFile.gbcCardsCollected;
			bool t1only = false;
			SaveManager.CreateNewSaveFile();
			// Chapter 0 sets Tutorial1, 1 sets PostTutorial and starts a new part 1 run, 2 sets
			// Part1Completed and loads with t1only true, 3 and 4 set Part2Completed and
			// Part3Completed; any other index leaves the new save's phase unchanged.
			switch (currentSelectedChapter)
			{
				case 0:
					GameProgressConfig.SetPhase(GameProgressConfig.GamePhase.Tutorial1);
					break;
				case 1:
					GameProgressConfig.SetPhase(GameProgressConfig.GamePhase.PostTutorial);
					SaveManager.SaveFile.NewPart1Run();
					break;
				case 2:
					GameProgressConfig.SetPhase(GameProgressConfig.GamePhase.Part1Completed);
					t1only = true;
					break;
				case 3:
					GameProgressConfig.SetPhase(GameProgressConfig.GamePhase.Part2Completed);
					break;
				case 4:
					GameProgressConfig.SetPhase(GameProgressConfig.GamePhase.Part3Completed);
					break;
				default:
					break;
			}
			// Events are re-applied without saving or analytics; the single write happens after
			// the achievements and cards are restored.
			playtestEvents.ForEach(x => StoryEventsData.SetEventCompleted(x, false, false));
			if (savedAchievements != null)
			{
				SaveManager.SaveFile.unlockedAchievements = savedAchievements;
			}
			if (savedGbcCards != null)
			{
				SaveManager.SaveFile.gbcCardsCollected = savedGbcCards;
			}
			SaveManager.SaveToFile(false);
			MenuController.LoadGameFromMenu(t1only);
		}

		[SerializeField]
		private GameObject exitButton;

		[SerializeField]
		private GameObject confirmPrompt;

		[SerializeField]
		private TextMeshProUGUI confirmPromptText;

		private int currentSelectedChapter;
	}
}
