/*
 * Holds the persistent state of a save: the seed, the scene, story and dialogue progress, the
 * current and past Part 1 runs, puzzle states and the save data for each part. Which part is
 * active is worked out from the active scene's name, and getters such as CurrentDeck, RiggedDraws
 * and the avatar parts choose their source from it. Most members read lists and objects that
 * Initialize creates, so it has to run first. NewPart1Run archives the run, refreshes the cabin
 * puzzles and writes the save file.
 */
using System.Collections.Generic;
using UnityEngine.SceneManagement;
using DiskCardGame;

public class SaveFile
{
	public int randomSeed;

	public string currentScene;

	public float playTime;

	public StoryEventsData storyEvents;

	public DialogueEventsData dialogueData;

	public ProgressionData progressionData;

	public RunState currentRun;

	public List<RunState> pastRuns;

	public List<CardModificationInfo> deathCardMods;

	public int wallCandlesProgress;

	public OilPaintingPuzzle.SaveState oilPaintingState;

	public List<SliderPuzzleTrack.SaveState> sliderTrackStates;

	public GBC.SaveData gbcData;

	public Part3SaveData part3Data;

	public GrimoraSaveData grimoraData;

	public List<string> gbcCardsCollected;

	public int ouroborosDeaths;

	public List<Achievement> unlockedAchievements;

	private const string DEFAULT_PART1_SCENE = "Part1_Cabin";

	/// <summary>
	/// Returns the last archived run, or null when no run has been archived yet.
	/// </summary>
	public RunState LastRun
	{
		get
		{
			if (pastRuns.Count > 0)
			{
				return pastRuns[pastRuns.Count - 1];
			}
			return null;
		}
	}

	/// <summary>
	/// Part 3 and Grimora scenes keep their own decks; every other part reads the static
	/// RunState.Run.
	/// </summary>
	public DeckInfo CurrentDeck
	{
		get
		{
			if (IsPart3)
			{
				return part3Data.deck;
			}
			if (IsGrimora)
			{
				return grimoraData.deck;
			}
			return RunState.Run.playerDeck;
		}
	}

	/// <summary>
	/// Part 3 reads through the static Part3SaveData.Data rather than the part3Data field.
	/// </summary>
	public List<string> RiggedDraws
	{
		get
		{
			if (IsPart3)
			{
				return Part3SaveData.Data.riggedDraws;
			}
			return RunState.Run.riggedDraws;
		}
	}

	/// <summary>
	/// Turns the head figurine into a flag; any type not listed here counts as male.
	/// </summary>
	public bool MalePlayerAvatar
	{
		get
		{
			switch (AvatarHead)
			{
			case CompositeFigurine.FigurineType.Chief:
				return true;
			case CompositeFigurine.FigurineType.Prospector:
				return true;
			case CompositeFigurine.FigurineType.SettlerMan:
				return true;
			case CompositeFigurine.FigurineType.SettlerWoman:
				return false;
			case CompositeFigurine.FigurineType.Wildling:
				return false;
			case CompositeFigurine.FigurineType.Enchantress:
				return false;
			case CompositeFigurine.FigurineType.Gravedigger:
				return true;
			default:
				return true;
			}
		}
	}

	/// <summary>
	/// Part 1 is the fallback when the scene name matches none of the other parts.
	/// </summary>
	public bool IsPart1 => !IsPart2 && !IsPart3 && !IsGrimora && !IsMagnificus;

	/// <summary>
	/// Each part check is a case-insensitive substring test on the scene name, so a scene named
	/// Test_GBC_Battle counts as Part 2.
	/// </summary>
	public bool IsPart2 => SceneManager.GetActiveScene().name.ToLowerInvariant().Contains("gbc");

	public bool IsPart3 => SceneManager.GetActiveScene().name.ToLowerInvariant().Contains("part3");

	public bool IsGrimora => SceneManager.GetActiveScene().name.ToLowerInvariant().Contains("grimora");

	public bool IsMagnificus => SceneManager.GetActiveScene().name.ToLowerInvariant().Contains("magnificus");

	/// <summary>
	/// Outside Part 1, or once Part 3 is completed, the avatar comes from the GBC save data and
	/// otherwise from the current run; the arm and body getters follow the same rule.
	/// </summary>
	public CompositeFigurine.FigurineType AvatarHead
	{
		get
		{
			if (!IsPart1 || StoryEventsData.EventCompleted(StoryEvent.Part3Completed))
			{
				return gbcData.playerAvatarHead;
			}
			return RunState.Run.playerAvatarHead;
		}
	}

	public CompositeFigurine.FigurineType AvatarArms
	{
		get
		{
			if (!IsPart1 || StoryEventsData.EventCompleted(StoryEvent.Part3Completed))
			{
				return gbcData.playerAvatarArms;
			}
			return RunState.Run.playerAvatarArms;
		}
	}

	public CompositeFigurine.FigurineType AvatarBody
	{
		get
		{
			if (!IsPart1 || StoryEventsData.EventCompleted(StoryEvent.Part3Completed))
			{
				return gbcData.playerAvatarBody;
			}
			return RunState.Run.playerAvatarBody;
		}
	}

	/// <summary>
	/// Replaces every section with fresh state and drops any earlier data; the seed is the system's
	/// millisecond tick count.
	/// </summary>
	public void Initialize()
	{
		currentScene = DEFAULT_PART1_SCENE;
		randomSeed = System.Environment.TickCount;
		storyEvents = new StoryEventsData();
		dialogueData = new DialogueEventsData();
		progressionData = new ProgressionData();
		pastRuns = new List<RunState>();
		// The painting solution starts as four empty slots.
		oilPaintingState = new OilPaintingPuzzle.SaveState
		{
			puzzleSolution = new List<string> { null, null, null, null }
		};
		sliderTrackStates = new List<SliderPuzzleTrack.SaveState>();
		InitializeDeathCards();
		ResetPart1Run();
		gbcData = new GBC.SaveData();
		gbcData.Initialize();
		gbcCardsCollected = new List<string>();
		part3Data = new Part3SaveData();
		part3Data.Initialize();
		grimoraData = new GrimoraSaveData();
		grimoraData.Initialize();
		unlockedAchievements = new List<Achievement>();
	}

	/// <summary>
	/// The map is cleared before the run goes into pastRuns, then a fresh run replaces it, the
	/// scene returns to the cabin and the save is written.
	/// </summary>
	public void NewPart1Run()
	{
		// Once the film roll has been found, each new run also marks FailedWithFilmRoll as
		// completed.
		if (StoryEventsData.EventCompleted(StoryEvent.FilmRollDiscovered))
		{
			StoryEventsData.SetEventCompleted(StoryEvent.FailedWithFilmRoll, false, true);
		}
		RefreshWallCandlePuzzle();
		RefreshOilPaintingPuzzle();
		currentRun.map = null;
		pastRuns.Add(currentRun);
		ResetPart1Run();
		currentScene = DEFAULT_PART1_SCENE;
		SaveManager.SaveToFile(false);
	}

	public void ResetPart1Run()
	{
		currentRun = new RunState();
		currentRun.Initialize();
	}

	/// <summary>
	/// Replaces the list with four fixed death cards, each with a replacement name, added
	/// abilities, a cost adjustment and a DeathCardInfo built from a figurine type.
	/// </summary>
	public void InitializeDeathCards()
	{
		deathCardMods = new List<CardModificationInfo>();
		CardModificationInfo cardModificationInfo = new CardModificationInfo(1, 3);
		cardModificationInfo.nameReplacement = "Ambrose";
		cardModificationInfo.abilities.Add(Ability.Deathtouch);
		cardModificationInfo.bonesCostAdjustment = 3;
		cardModificationInfo.deathCardInfo = new DeathCardInfo(CompositeFigurine.FigurineType.SettlerMan, 5, 2);
		deathCardMods.Add(cardModificationInfo);
		CardModificationInfo cardModificationInfo2 = new CardModificationInfo(1, 2);
		cardModificationInfo2.nameReplacement = "Tamsin";
		cardModificationInfo2.abilities.Add(Ability.SplitStrike);
		cardModificationInfo2.abilities.Add(Ability.Sharp);
		cardModificationInfo2.bloodCostAdjustment = 1;
		cardModificationInfo2.deathCardInfo = new DeathCardInfo(CompositeFigurine.FigurineType.Wildling, 1, 4);
		deathCardMods.Add(cardModificationInfo2);
		CardModificationInfo cardModificationInfo3 = new CardModificationInfo(1, 1);
		cardModificationInfo3.nameReplacement = "Osric";
		cardModificationInfo3.abilities.Add(Ability.Strafe);
		cardModificationInfo3.abilities.Add(Ability.Submerge);
		cardModificationInfo3.bloodCostAdjustment = 1;
		cardModificationInfo3.deathCardInfo = new DeathCardInfo(CompositeFigurine.FigurineType.Chief, 2, 0);
		deathCardMods.Add(cardModificationInfo3);
		CardModificationInfo cardModificationInfo4 = new CardModificationInfo(0, 1);
		cardModificationInfo4.nameReplacement = "Volkov";
		cardModificationInfo4.abilities.Add(Ability.GuardDog);
		cardModificationInfo4.abilities.Add(Ability.Sharp);
		cardModificationInfo4.bonesCostAdjustment = 1;
		cardModificationInfo4.deathCardInfo = new DeathCardInfo(CompositeFigurine.FigurineType.SettlerWoman, 3, 1);
		deathCardMods.Add(cardModificationInfo4);
	}

	/// <summary>
	/// Restarts only Part 2. It creates new GBC and dialogue data, marks
	/// StartScreenNewGameUsedAgain if a new game had already been started, and erases each GBC
	/// story event, while gbcCardsCollected is kept.
	/// </summary>
	public void ResetGBCSaveData()
	{
		gbcData = new GBC.SaveData();
		gbcData.Initialize();
		dialogueData = new DialogueEventsData();
		if (StoryEventsData.EventCompleted(StoryEvent.StartScreenNewGameUsed))
		{
			StoryEventsData.SetEventCompleted(StoryEvent.StartScreenNewGameUsedAgain, false, true);
		}
		for (int i = 0; i < StoryEventsData.GBCStoryEvents.Length; i++)
		{
			StoryEventsData.EraseEvent(StoryEventsData.GBCStoryEvents[i]);
		}
	}

	/// <summary>
	/// The card goes into the collection on every call, but each name is recorded only once. Every
	/// new name from the 96th on calls Unlock.
	/// </summary>
	public void CollectGBCCard(CardInfo card)
	{
		gbcData.collection.AddCard(card);
		if (!gbcCardsCollected.Contains(card.name))
		{
			gbcCardsCollected.Add(card.name);
			if (gbcCardsCollected.Count >= 96)
			{
				AchievementManager.Unlock(Achievement.PART2_SPECIAL1);
			}
		}
	}

	/// <summary>
	/// Offsets the seed by progress so that it changes as play advances: Part 1 with 2 past runs,
	/// region tier 1 and node 5 gives randomSeed + 2105.
	/// </summary>
	public int GetCurrentRandomSeed()
	{
		if (IsPart3)
		{
			return randomSeed + part3Data.nodesActivated;
		}
		if (IsPart2)
		{
			return randomSeed + gbcData.packsOpened + gbcData.npcAttempts;
		}
		return randomSeed + pastRuns.Count * 1000 + RunState.Run.regionTier * 100 + RunState.Run.currentNodeId;
	}

	public List<CardModificationInfo> GetChoosableDeathcardMods()
	{
		// The list is copied first so that removing entries leaves deathCardMods unchanged; a mod
		// is removed when its name matches a card name already in the run deck.
		List<CardModificationInfo> list = new List<CardModificationInfo>(deathCardMods);
		list.RemoveAll((CardModificationInfo x) => RunState.Run.playerDeck.Cards.Exists((CardInfo d) => d.DisplayedNameEnglish == x.nameReplacement));
		return list;
	}

	/// <summary>
	/// An odd count moves up to the next even value, so 3 becomes 4, while even values stay as they
	/// are.
	/// </summary>
	private void RefreshWallCandlePuzzle()
	{
		if (wallCandlesProgress % 2 == 1)
		{
			wallCandlesProgress++;
		}
	}

	private void RefreshOilPaintingPuzzle()
	{
		if (oilPaintingState == null)
		{
			oilPaintingState = new OilPaintingPuzzle.SaveState();
		}
		// A solved painting whose reward was redeemed moves to the next reward index unless it is
		// already on the last one; the solution below is regenerated on every call.
		if (oilPaintingState.puzzleSolved && oilPaintingState.RewardRedeemed && oilPaintingState.rewardIndex < OilPaintingPuzzle.SaveState.REDEEM_EVENTS.Length - 1)
		{
			oilPaintingState.rewardIndex++;
			oilPaintingState.puzzleSolved = false;
			oilPaintingState.rewardTaken = false;
		}
		oilPaintingState.puzzleSolution = OilPaintingPuzzle.GenerateSolution();
	}
}
