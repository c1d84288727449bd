/*
 * Drives the intermediate loading scene. LoadScene stores the target in a static field and opens
 * the command-line scene when command-line text exists for that target, and the plain loading
 * scene otherwise. In that scene the instance stops music, re-unlocks saved achievements and
 * starts loading the target asynchronously with activation held back. It then plays any
 * command-line segment and loads game data. The target is activated only after the loading icon's
 * end animation and the text segment have finished.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace DiskCardGame
{
	public class LoadingScreenManager : ManagedBehaviour
	{
		/// <summary>
		/// Defaults to the cabin scene when the loading scene is entered without a call to
		/// LoadScene.
		/// </summary>
		private static string queuedSceneName = "Part1_Cabin";

		[SerializeField]
		private Animator loadingIcon;

		[SerializeField]
		private CommandLineTextDisplayer commandLineText;

		[SerializeField]
		private bool debugLoadGBCIntro;

		[SerializeField]
		private bool debugCommandLine;

		public static void LoadScene(string sceneName)
		{
			queuedSceneName = sceneName;
			string sceneToLoad = "Loading";
			CommandLineTextSegment data = CommandLineTextDataUtil.GetDataForScene(sceneName);
			if (data != null)
			{
				sceneToLoad = "CommandLine";
			}

			SceneLoader.Load(sceneToLoad);
		}

		private void Start()
		{
			// Forced to false here, so the inspector value never takes effect at run time and the
			// target scene is always loaded.
			debugCommandLine = false;
			StartCoroutine(LoadSequence());
		}

		private IEnumerator LoadSequence()
		{
			AudioController.Instance.StopAllLoops();

			yield return new WaitForSeconds(0.15f);

			ReUnlockSavedAchievements();

			yield return new WaitForEndOfFrame();
			AsyncOperation asyncOp = null;
			if (!debugCommandLine)
			{
				asyncOp = SceneLoader.StartAsyncLoad(queuedSceneName);
				// With activation held back, the target loads in the background while the loading
				// screen keeps running, and the scene cannot switch until activation is allowed.
				asyncOp.allowSceneActivation = false;
			}

			if (commandLineText != null)
			{
				AudioController.Instance.PlaySound2D("bootup");
				CommandLineTextSegment data = CommandLineTextDataUtil.GetDataForScene(queuedSceneName);
				if (data != null)
				{
					StartCoroutine(commandLineText.PlaySegment(data));
				}
			}
			
			yield return LoadGameData();

			if (loadingIcon != null)
			{
				loadingIcon.SetTrigger("end");
				yield return new WaitForSeconds(0.55f);
			}

			if (commandLineText != null)
			{
				yield return new WaitWhile(() => commandLineText.PlayingSegment);
			}

			if (!debugCommandLine)
			{
				SceneLoader.CompleteAsyncLoad(asyncOp);
				yield return new WaitUntil(() => asyncOp.isDone);
			}
		}

		private void ReUnlockSavedAchievements()
		{
			if (SaveManager.SaveFile.unlockedAchievements != null)
			{
				foreach (Achievement achievement in SaveManager.SaveFile.unlockedAchievements)
				{
					AchievementManager.Unlock(achievement);
				}
			}
		}

		/// <summary>
		/// Loads each data set in turn, yielding one frame between them to spread the work over
		/// several frames.
		/// </summary>
		private IEnumerator LoadGameData()
		{
			DialogueDataUtil.LoadData();
			yield return new WaitForEndOfFrame();
			ScriptableObjectLoader<AbilityInfo>.LoadData();
			yield return new WaitForEndOfFrame();
			ScriptableObjectLoader<BoonData>.LoadData();
			yield return new WaitForEndOfFrame();
			ScriptableObjectLoader<CardInfo>.LoadData();
			yield return new WaitForEndOfFrame();
			ScriptableObjectLoader<ItemData>.LoadData();
			yield return new WaitForEndOfFrame();
			ScriptableObjectLoader<HoloMapWorldData>.LoadData();
			yield return new WaitForEndOfFrame();
		}
	}
}
