/*
 * Keeps one persistent main window cycling through a shuffled list of file names, each shown under
 * a fixed path prefix at short random intervals. The first instance becomes the singleton and
 * survives scene loads, and later copies destroy themselves. ShowSpecificFileDeleted interrupts
 * the cycling to stack extra windows for sub-files. The doingSpecificFileSequence flag is shared:
 * it stops the ticker and rejects overlapping sequences.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;

public class FinaleDeletionWindowManager : ManagedBehaviour
{
	public static FinaleDeletionWindowManager instance;

	[SerializeField]
	private FinaleDeletionWindow mainWindow;

	[SerializeField]
	private GameObject windowPrefab;

	[SerializeField]
	private AnimationCurve deleteTimingCurve;

	private List<string> fileNames;

	private int fileIndex;

	private float lastDeleteTime;

	private float timeUntilDelete;

	private bool doingSpecificFileSequence;

	private const string FAKE_FILE_PATH = "Z:/FLOPPY/New_Data/Inscryption/";

	public override bool UpdateWhenPaused
	{
		get
		{
			return true;
		}
	}

	private Vector2 MainWindowPos
	{
		get
		{
			return this.mainWindow.GetComponent<RectTransform>().anchoredPosition;
		}
	}

	private void Awake()
	{
		if (FinaleDeletionWindowManager.instance == null)
		{
			FinaleDeletionWindowManager.instance = this;
			// Unparenting is required because DontDestroyOnLoad only applies to root objects.
			base.transform.parent = null;
			UnityEngine.Object.DontDestroyOnLoad(base.gameObject);
			this.LoadFileNames();
			return;
		}
		UnityEngine.Object.Destroy(base.gameObject);
	}

	public override void ManagedUpdate()
	{
		if (!this.doingSpecificFileSequence && Time.unscaledTime > this.lastDeleteTime + this.timeUntilDelete)
		{
			this.mainWindow.FileText.text = "Z:/FLOPPY/New_Data/Inscryption/" + this.fileNames[this.fileIndex];
			this.fileIndex++;
			if (this.fileIndex >= this.fileNames.Count)
			{
				this.fileIndex = 0;
			}
			// The next wait is the curve sampled at a random point in [0,1], scaled by 0.4. A
			// curve value of 0.5 gives 0.2 seconds.
			this.timeUntilDelete = this.deleteTimingCurve.Evaluate(UnityEngine.Random.value) * 0.4f;
			this.lastDeleteTime = Time.unscaledTime;
		}
	}

	public void ProgressToCompletion(float completion, float duration)
	{
		this.mainWindow.ProgressToCompletionAmount(completion, duration);
	}

	public void ShowSpecificFileDeleted(string baseFile, List<string> subFiles)
	{
		// Calls made while a sequence runs are ignored, not queued.
		if (!this.doingSpecificFileSequence)
		{
			base.StartCoroutine(this.SpecificFileDeletedSequence(baseFile, subFiles));
		}
	}

	private IEnumerator SpecificFileDeletedSequence(string baseFile, List<string> subFiles)
	{
		this.doingSpecificFileSequence = true;
		this.mainWindow.FileText.text = "Z:/FLOPPY/New_Data/Inscryption/" + baseFile;
		// Freezing the main bar stops its progress from advancing while the sub-files are shown.
		this.mainWindow.BarScalingPaused = true;
		List<GameObject> createdWindows = new List<GameObject>();
		int i = 0;
		while (i < subFiles.Count)
		{
			yield return new WaitForSeconds(0.05f + UnityEngine.Random.value * 0.1f);
			GameObject windowObject = UnityEngine.Object.Instantiate<GameObject>(this.windowPrefab, base.transform);
			// Each window is offset diagonally from the main one: the first by (50, -25), the
			// third by (150, -75).
			windowObject.GetComponent<RectTransform>().anchoredPosition = this.MainWindowPos + new Vector2(50f * (float)(i + 1), -25f * (float)(i + 1));
			createdWindows.Add(windowObject);
			FinaleDeletionWindow window = windowObject.GetComponent<FinaleDeletionWindow>();
			window.SetHeaderText(string.Format(Localization.Translate("DELETING {0}"), subFiles[i]));
			window.FileText.text = "Z:/FLOPPY/New_Data/Inscryption/" + subFiles[i];
			yield return new WaitForEndOfFrame();
			window.ProgressToCompletionAmount(1f, 0.25f);
			int num = i;
			i = num + 1;
		}
		// All sub-windows stay up for 0.35 s after the last one is added. They are then destroyed
		// together, and the main bar and ticker resume.
		yield return new WaitForSeconds(0.35f);
		createdWindows.ForEach(delegate(GameObject x)
		{
			UnityEngine.Object.Destroy(x);
		});
		this.mainWindow.BarScalingPaused = false;
		this.doingSpecificFileSequence = false;
		yield break;
	}

	private void LoadFileNames()
	{
		TextAsset textAsset = ResourceBank.Get<TextAsset>("Data/FileNames");
		this.fileNames = new List<string>(textAsset.text.Split(new char[]
		{
			"\n"[0]
		}));
		// The list is passed through CustomList.Randomize once. The ticker then walks it in that
		// order and wraps to the start.
		this.fileNames = new List<string>(CustomList.Randomize<string>(this.fileNames));
	}
}
