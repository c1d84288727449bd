/*
 * Shows a stored diary entry on the holo map screen when this object is interacted with, then puts
 * the map back as it was. The steps must run in order: OnInteracted locks the view and disables
 * the map, then OnFolderHitMapKeyframe picks the entry and shows a loading screen, and finally
 * OnFileViewingEnd, subscribed to the fullscreen interactable, restores everything. Between the
 * second and third steps the area's original screen background is kept as a hidden copy in
 * cachedScreenPrefab. The four static arrays are read with the same index, so they must stay the
 * same length and in matching order.
 */
using System;
using TMPro;
using UnityEngine;

namespace DiskCardGame
{
	public class HoloMapLukeFile : ManagedBehaviour
	{
		/// <summary>
		/// Blocks the view switch and first-person transition and stops all map nodes and this
		/// object from being clicked again while the entry is open; the "activate" animation plays
		/// next.
		/// </summary>
		public void OnInteracted()
		{
			Singleton<ViewManager>.Instance.Controller.LockState = ViewLockState.Locked;
			(Singleton<GameFlowManager>.Instance as Part3GameFlowManager).DisableTransitionToFirstPerson = true;
			AudioController.Instance.PlaySound3D("archivist_file_window_close", MixerGroup.TableObjectsSFX, base.transform.position, 1f, 0f, null, null, null, null, false);
			Singleton<MapNodeManager>.Instance.SetAllNodesInteractable(false);
			base.GetComponent<Animator>().Play("activate", 0, 0f);
			this.interactable.SetEnabled(false);
		}

		public void OnFileViewingEnd()
		{
			// viewingFile becomes true only once the loading screen has completed, so an early
			// call does nothing, and a repeated call cannot restore the map twice.
			if (this.viewingFile)
			{
				this.viewingFile = false;
				(Singleton<GameFlowManager>.Instance as Part3GameFlowManager).DisableTransitionToFirstPerson = false;
				Singleton<ViewManager>.Instance.SwitchToView(View.MapDefault, false, false);
				Singleton<ViewManager>.Instance.Controller.LockState = ViewLockState.Unlocked;
				HoloGameMap.Instance.DisableFullscreenInteractable();
				Singleton<MapNodeManager>.Instance.SetAllNodesInteractable(true);
				base.StartCoroutine(HoloGameMap.Instance.FlickerHoloElements(true, 2));
				base.GetComponent<Animator>().Play("end_activate", 0, 0f);
				this.interactable.SetEnabled(true);
				this.interactable.CursorExit();
				HoloGameMap.Instance.ScreenCamera.SetTVEffectEnabled(true);
				// The copy is reactivated and handed back to the screen camera as the background,
				// then destroyed.
				if (this.cachedScreenPrefab != null)
				{
					this.cachedScreenPrefab.SetActive(true);
					HoloGameMap.Instance.ScreenCamera.SpawnScreenPrefab(this.cachedScreenPrefab);
					UnityEngine.Object.Destroy(this.cachedScreenPrefab);
				}
			}
		}

		public void OnFolderHitMapKeyframe()
		{
			// An index of 0 means this area has not been given an entry yet. The global counter is
			// then advanced and stored on the area, so each area keeps the same entry on later
			// visits and the next new area gets the next one.
			if (Singleton<HoloMapAreaManager>.Instance.CurrentArea.SaveData.lukeFileIndex == 0)
			{
				Part3SaveData.Data.lukeFileIndex++;
				Singleton<HoloMapAreaManager>.Instance.CurrentArea.SaveData.lukeFileIndex = Part3SaveData.Data.lukeFileIndex;
			}
			// Turns the 1-based stored index into an array index, capped at the last entry. For
			// example, 1 gives 0, and 6 is clamped to 4, which gives 3.
			int filenameIndex = Mathf.Clamp(Singleton<HoloMapAreaManager>.Instance.CurrentArea.SaveData.lukeFileIndex, 0, HoloMapLukeFile.FILE_NAMES.Length) - 1;
			AudioController.Instance.PlaySound3D("holomap_node_pickup", MixerGroup.TableObjectsSFX, base.transform.position, 1f, 0f, null, null, null, null, false);
			CustomCoroutine.WaitThenExecute(0.05f, delegate
			{
				base.StartCoroutine(HoloGameMap.Instance.FlickerHoloElements(false, 2));
			}, false);
			// The current background is copied and hidden before the screen is cleared, so
			// OnFileViewingEnd can restore it.
			if (HoloGameMap.Instance.ScreenCamera.CurrentAreaBackground != null)
			{
				this.cachedScreenPrefab = UnityEngine.Object.Instantiate<GameObject>(HoloGameMap.Instance.ScreenCamera.CurrentAreaBackground);
				this.cachedScreenPrefab.SetActive(false);
				HoloGameMap.Instance.ScreenCamera.ClearScreenPrefab();
			}
			HoloGameMap.Instance.ScreenCamera.SetTVEffectEnabled(false);
			HoloGameMap.Instance.ScreenCamera.SpawnScreenPrefab(this.loadingScreenPrefab);
			// Read right after spawning, so loadingScreenPrefab must carry a
			// HoloMapChargingScreen; the callback below waits on its Complete flag.
			HoloMapChargingScreen loadComponent = HoloGameMap.Instance.ScreenCamera.CurrentAreaBackground.GetComponent<HoloMapChargingScreen>();
			loadComponent.chargingText.text = string.Format(Localization.Translate("loading {0}"), HoloMapLukeFile.FILE_NAMES[filenameIndex]);
			CustomCoroutine.WaitOnConditionThenExecute(() => loadComponent.Complete, delegate
			{
				Singleton<ViewManager>.Instance.SwitchToView(View.HoloMapArial, false, true);
				this.viewingFile = true;
				// The voice line plays only the first time any entry is opened. The dialogue event
				// plays on a later opening if it has not been played yet. After both have played,
				// neither runs.
				if (!StoryEventsData.EventCompleted(StoryEvent.LukeVOPart3File))
				{
					Singleton<VideoCameraRig>.Instance.VOPlayer.PlayVoiceOver("What the fuck is this?", "VO_wtfisthis2");
					Singleton<VideoCameraRig>.Instance.PlayCameraAnim("refocus_medium");
					StoryEventsData.SetEventCompleted(StoryEvent.LukeVOPart3File, false, true);
				}
				else if (!DialogueEventsData.EventIsPlayed("P03LukeFile"))
				{
					base.StartCoroutine(Singleton<TextDisplayer>.Instance.PlayDialogueEvent("P03LukeFile", TextDisplayer.MessageAdvanceMode.Input, TextDisplayer.EventIntersectMode.Wait, null, null));
				}
				HoloGameMap.Instance.ScreenCamera.ClearScreenPrefab();
				GameObject prefab = ResourceBank.Get<GameObject>("Prefabs/Map/HoloMapScreens/" + HoloMapLukeFile.PREFAB_NAMES[filenameIndex]);
				HoloGameMap.Instance.ScreenCamera.SpawnScreenPrefab(prefab);
				// The entry screen is reset to unit scale after spawning.
				HoloGameMap.Instance.ScreenCamera.CurrentAreaBackground.transform.localScale = Vector3.one;
				string diaryText = "- " + Localization.Translate(HoloMapLukeFile.DATES[filenameIndex]) + " -\n\n" + Localization.Translate(HoloMapLukeFile.TEXT[filenameIndex]);
				// Every TextMeshPro under the entry screen gets the same header and body text.
				foreach (TextMeshPro t in HoloGameMap.Instance.ScreenCamera.CurrentAreaBackground.GetComponentsInChildren<TextMeshPro>())
				{
					t.text = diaryText;
				}
				AudioController.Instance.PlaySound3D("archivist_file_window_close", MixerGroup.TableObjectsSFX, HoloGameMap.Instance.transform.position, 1f, 0f, null, null, null, null, false);
				HoloGameMap.Instance.SubscribeToFullscreenInteractable(new Action(this.OnFileViewingEnd));
			});
		}

		/// <summary>
		/// Same value as the literal joined with the prefab name in OnFolderHitMapKeyframe.
		/// </summary>
		private const string PREFAB_PATH = "Prefabs/Map/HoloMapScreens/";

		[SerializeField]
		private HoloMapGenericInteractable interactable;

		[SerializeField]
		private GameObject loadingScreenPrefab;

		/// <summary>
		/// Hidden copy of the area background, kept only between OnFolderHitMapKeyframe and
		/// OnFileViewingEnd.
		/// </summary>
		private GameObject cachedScreenPrefab;

		private bool viewingFile;

		private static readonly string[] FILE_NAMES = new string[]
		{
			"06-06-06.entry",
			"06-09-06.entry",
			"06-10-06.entry",
			"01-04-09.entry"
		};

		private static readonly string[] PREFAB_NAMES = new string[]
		{
			"HoloMapScreen_DiaryEntry_01",
			"HoloMapScreen_DiaryEntry_02",
			"HoloMapScreen_DiaryEntry_03",
			"HoloMapScreen_DiaryEntry_04"
		};

		private static readonly string[] DATES = new string[]
		{
			"June 6th, 2006",
			"June 9th, 2006",
			"June 10th, 2006",
			"January 4th, 2009"
		};

		private static readonly string[] TEXT = new string[]
		{
			"Found this old picture of when El and I first got into Aquaromans. Gilly Gladiator. Sick. El got a Julius Seastar.",
			"Another pic of El and I. This was for school but I remember it was right after we won that tournament together at Comics Land. We told mom and dad it was a spelling bee!",
			"Done sorting and scanning all these photos. This is the last one. Last photo of us together before we lost her. Goodbye sis.",
			"My face when I got to 100 subscribers on my channel. I started making those videos to distract from grief. I still can't believe people like to watch them. Big plans for The Lucky Carder this year!"
		};
	}
}
