/*
 * Owns the single in-memory save, persisted as JSON through Odin serialization in the folder above
 * Application.dataPath. SaveFile loads on first access. Loading deserializes the file, checks the
 * result and fills in null fields, while a missing file starts a fresh save. Each write first
 * copies the previous file to a backup, then fires SavedGame and records the time used for the
 * pause menu's "last saved" text.
 */
using System;
using System.IO;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using DiskCardGame;
using Sirenix.Serialization;

public class SaveManager
{
	private static float lastSaveTime;

	private static bool loadedCorruptedSaveScene;

	private static SaveFile saveFile;

	private const string SAVE_FILE_NAME = "SaveFile.gwsave";

	private const string SAVE_FILE_BACKUP_NAME = "SaveFile-Backup.gwsave";

	public static Action SavedGame;

	public static bool savingDisabled;

	public static SaveFile SaveFile
	{
		get
		{
			if (saveFile == null)
			{
				// If loading fails, the field stays null, so this returns null and the next access
				// tries to load again.
				LoadFromFile();
			}
			return saveFile;
		}
	}

	public static string SaveFilePath
	{
		get
		{
			return SaveFolderPath + SAVE_FILE_NAME;
		}
	}

	private static string SaveFolderPath
	{
		get
		{
            return Application.dataPath + "/../";
        }
	}

	public static void DeleteSaveFile()
	{
		if (File.Exists(SaveFilePath))
		{
			File.Delete(SaveFilePath);
		}
	}

	public static void CreateNewSaveFile()
	{
		DeleteSaveFile();
		// The old file is removed before the new save is built, and nothing is written until
		// SaveToFile runs.
		saveFile = new SaveFile();
		saveFile.Initialize();
	}

	public static void SaveToFile(bool saveActiveScene = true)
	{
		if (!savingDisabled)
		{
			if (saveActiveScene)
			{
				SaveFile.currentScene = SceneManager.GetActiveScene().name;
			}
			try
			{
				if (File.Exists(SaveFilePath))
				{
					// The copy overwrites any older backup. A failure here is only logged, and the
					// save still goes ahead.
					File.Copy(SaveFilePath, SaveFolderPath + SAVE_FILE_BACKUP_NAME, true);
				}
			}
			catch
			{
				Debug.Log("Save backup error!");
			}
			File.WriteAllText(SaveFilePath, ToJSON(SaveFile));
			if (SavedGame != null)
			{
				SavedGame();
			}
			lastSaveTime = Time.time;
		}
	}

	public static void LoadFromFile()
	{
		if (File.Exists(SaveFilePath))
		{
			string json = File.ReadAllText(SaveFilePath);
			try
			{
				// Any exception from deserializing or repairing lands in the catch and leaves
				// saveFile null.
				saveFile = FromJSON<SaveFile>(json);
				TestSaveFileCorrupted(saveFile);
				RepairSaveFile(saveFile);
			}
			catch
			{
				saveFile = null;
			}
			return;
		}
		CreateNewSaveFile();
	}

	public static void RepairSaveFile(SaveFile saveFile)
	{
		if (saveFile.oilPaintingState == null)
		{
			saveFile.oilPaintingState = new OilPaintingPuzzle.SaveState();
			saveFile.oilPaintingState.puzzleSolution = OilPaintingPuzzle.GenerateSolution();
		}
		if (saveFile.gbcCardsCollected == null)
		{
			saveFile.gbcCardsCollected = new List<string>();
			// The new list is seeded with the names of cards already in the gbcData collection.
			foreach (CardInfo cardInfo in saveFile.gbcData.collection.Cards)
			{
				saveFile.gbcCardsCollected.Add(cardInfo.name);
			}
		}
		if (saveFile.part3Data.riggedDraws == null)
		{
			saveFile.part3Data.riggedDraws = new List<string>();
		}
		// Replaced entirely if it, its deck or its removedPieces is null, which discards any other
		// data it held.
		if (saveFile.grimoraData == null || saveFile.grimoraData.deck == null || saveFile.grimoraData.removedPieces == null)
		{
			saveFile.grimoraData = new GrimoraSaveData();
			saveFile.grimoraData.Initialize();
		}
		if (saveFile.pastRuns != null)
		{
			foreach (RunState runState in saveFile.pastRuns)
			{
				// The stored maps of past runs are always cleared on load, not only when they are
				// null.
				runState.map = null;
			}
		}
		if (saveFile.part3Data.collectedTarots == null)
		{
			saveFile.part3Data.collectedTarots = new List<TraderTarotType>();
		}
		if (saveFile.sliderTrackStates == null)
		{
			saveFile.sliderTrackStates = new List<SliderPuzzleTrack.SaveState>();
		}
		if (saveFile.gbcData != null && saveFile.gbcData.cardsViewedInCollection == null)
		{
			saveFile.gbcData.cardsViewedInCollection = new List<string>();
		}
		if (saveFile.part3Data != null && saveFile.part3Data.areaData != null)
		{
			foreach (Part3SaveData.MapAreaStateData mapAreaStateData in saveFile.part3Data.areaData)
			{
				if (mapAreaStateData.clearedBattles == null)
				{
					mapAreaStateData.clearedBattles = new List<LookDirection>();
				}
			}
		}
		if (saveFile.unlockedAchievements == null)
		{
			saveFile.unlockedAchievements = new List<Achievement>();
			foreach (StoryEvent completedEvent in saveFile.storyEvents.completedEvents)
			{
				Achievement achievementForEvent = StoryEventsData.GetAchievementForEvent(completedEvent);
				// A result of NUM_ACHIEVEMENTS is skipped, and so are repeats. For example, two
				// events that map to one achievement add it only once.
				if (achievementForEvent != Achievement.NUM_ACHIEVEMENTS && !saveFile.unlockedAchievements.Contains(achievementForEvent))
				{
					saveFile.unlockedAchievements.Add(achievementForEvent);
				}
			}
		}
	}

    public static string ToJSON(object obj)
    {
        // Odin serializes to JSON bytes, which are decoded as UTF-8; FromJSON reverses both steps.
        byte[] bytes = Sirenix.Serialization.SerializationUtility.SerializeValue(obj, Sirenix.Serialization.DataFormat.JSON);
        return System.Text.Encoding.UTF8.GetString(bytes);
    }

    public static T FromJSON<T>(string json)
    {
        byte[] bytes = System.Text.Encoding.UTF8.GetBytes(json);
        T result = Sirenix.Serialization.SerializationUtility.DeserializeValue<T>(bytes, Sirenix.Serialization.DataFormat.JSON);
        return result;
    }

    public static string GetTimeSinceLastSaveString()
	{
		float secondsSinceSave = Time.time - lastSaveTime;
		if (secondsSinceSave < 60f)
		{
			// Under 2 s the text reads one second. Otherwise the seconds are rounded by the "0"
			// format, for example 45.6 gives 46.
			if (secondsSinceSave < 2f)
			{
				return Localization.Translate("LAST SAVED 1 SECOND AGO");
			}
			return string.Format(Localization.Translate("LAST SAVED {0} SECONDS AGO"), secondsSinceSave.ToString("0"));
		}
		else
		{
			// Minutes are floored, so 60–119 s reads as one minute and 150 s as two.
			float minutesSinceSave = Mathf.Floor(secondsSinceSave / 60f);
			if (minutesSinceSave <= 1f)
			{
				return Localization.Translate("LAST SAVED 1 MINUTE AGO");
			}
			return string.Format(Localization.Translate("LAST SAVED {0} MINUTES AGO"), minutesSinceSave.ToString("0"));
		}
	}

	private static void TestSaveFileCorrupted(SaveFile file)
	{
		try
		{
			Debug.Log("Test save file:");
			// Reading storyEvents throws when the file is null, which sends the game to the
			// corrupted-save scene. The static flag limits that scene load to once per session.
			Debug.Log(file.storyEvents);
		}
		catch
		{
			if (!loadedCorruptedSaveScene)
			{
				loadedCorruptedSaveScene = true;
				SceneLoader.Load("CorruptedSaveMessage");
			}
		}
	}
}
