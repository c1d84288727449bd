/*
 * Drives the holographic map projected on the table: dropping and closing it, powering it on or
 * off according to story progress, flickering and colouring its holo elements, and switching into
 * fast travel. The base map calls UnrollingSequence and RerollingSequence. The unroll path checks
 * PoweredOff, may play story dialogue, loads the saved area and then either continues the queued
 * move or respawns the player. UpdateColors spreads one palette over scene lighting, area scenery
 * and nodes, while battle start and boss defeat run their own sequences through the area and node
 * managers.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using Pixelplacement;
using UnityEngine;

namespace DiskCardGame
{
	public class HoloGameMap : GameMap
	{
		/// <summary>
		/// Casts the shared GameMap singleton, so this is null whenever the active map is a
		/// different GameMap type.
		/// </summary>
		public static HoloGameMap Instance
		{
			get
			{
				return Singleton<GameMap>.Instance as HoloGameMap;
			}
		}

		public HoloMapScreenCamera ScreenCamera
		{
			get
			{
				return this.screenCamera;
			}
		}

		/// <summary>
		/// True in two story windows: from running out of power until the battery is fetched, and
		/// from unlocking the dredging room until meeting the Scrybes.
		/// </summary>
		private bool PoweredOff
		{
			get
			{
				return (StoryEventsData.EventCompleted(StoryEvent.HoloMapOutOfPower) && !StoryEventsData.EventCompleted(StoryEvent.HoloMapBatteryFetched)) || (StoryEventsData.EventCompleted(StoryEvent.DredgingRoomUnlocked) && !StoryEventsData.EventCompleted(StoryEvent.Part3MetScrybes));
			}
		}

		private void Start()
		{
			Singleton<ViewManager>.Instance.ViewChanged += this.OnViewChanged;
		}

		/// <summary>
		/// Fast travel swaps the current area and player marker for the fast-travel map and raises
		/// the grid alpha from 0.025 to 0.05. Any running tween on the grid is stopped first so it
		/// cannot overwrite the new colour. With immediate set, the colour is applied at once and
		/// no flicker plays.
		/// </summary>
		public void ToggleFastTravelActive(bool fastTravelActive, bool immediate = false)
		{
			this.fastTravelMap.SetMapActive(fastTravelActive);
			Singleton<HoloMapAreaManager>.Instance.CurrentArea.gameObject.SetActive(!fastTravelActive);
			HoloMapPlayerMarker.Instance.gameObject.SetActive(!fastTravelActive);
			Color color = this.gridLayerRenderer.material.color;
			color.a = (fastTravelActive ? 0.05f : 0.025f);
			Tween.Stop(this.gridLayerRenderer.GetInstanceID());
			if (immediate)
			{
				this.gridLayerRenderer.material.SetColor("_Color", color);
				return;
			}
			base.StartCoroutine(this.FlickerHoloElements(true, 2));
			Tween.ShaderColor(this.gridLayerRenderer.material, "_Color", color, 0.1f, 0f, Tween.EaseInOut, Tween.LoopType.None, null, null, true);
		}

		/// <summary>
		/// Restarts the jump animation from its first frame with a metal sound, then plays the
		/// enter sound 0.1 s later.
		/// </summary>
		public void Jump()
		{
			this.mapAnim.Play("Map_Jump", 0, 0f);
			AudioController.Instance.PlaySound3D("metal_object_short#3", MixerGroup.TableObjectsSFX, base.transform.position, 0.3f, 0f, null, null, null, null, false);
			CustomCoroutine.WaitThenExecute(0.1f, delegate
			{
				AudioController.Instance.PlaySound3D("holomap_enter", MixerGroup.TableObjectsSFX, base.transform.position, 0.2f, 0f, null, null, null, null, false);
			}, false);
		}

		/// <summary>
		/// Battle red wins over everything. A cleared checkpoint comes next and gives dark and
		/// bright blue everywhere. Otherwise the scene uses the area's own colours, with blue and
		/// gold scenery. SetNodeColors still forces red on uncleared area exits in every case.
		/// </summary>
		public void UpdateColors(bool isBattle = false)
		{
			HoloMapArea currentArea = Singleton<HoloMapAreaManager>.Instance.CurrentArea;
			bool checkpointCleared = currentArea.CheckpointCleared;
			if (isBattle)
			{
				this.SetSceneColors(GameColors.Instance.red, GameColors.Instance.brightRed);
				this.SetSceneryColors(GameColors.Instance.red, GameColors.Instance.brightRed);
				this.SetNodeColors(GameColors.Instance.red, GameColors.Instance.brightRed);
				return;
			}
			if (checkpointCleared)
			{
				this.SetSceneColors(GameColors.Instance.darkBlue, GameColors.Instance.brightBlue);
				this.SetSceneryColors(GameColors.Instance.darkBlue, GameColors.Instance.brightBlue);
				this.SetNodeColors(GameColors.Instance.darkBlue, GameColors.Instance.brightBlue);
				return;
			}
			this.SetSceneColors(currentArea.MainColor, currentArea.LightColor);
			this.SetSceneryColors(GameColors.Instance.blue, GameColors.Instance.gold);
			this.SetNodeColors(GameColors.Instance.darkBlue, GameColors.Instance.brightBlue);
		}

		/// <summary>
		/// Encounter start: jump, turn everything red, flicker three times, then show the battle
		/// text on the screen camera.
		/// </summary>
		public void ShowBattleStart()
		{
			AudioController.Instance.PlaySound2D("holomap_encounter", MixerGroup.TableObjectsSFX, 1f, 0f, null, null, null, null, false);
			this.Jump();
			this.UpdateColors(true);
			base.StartCoroutine(this.FlickerHoloElements(true, 3));
			this.ScreenCamera.SetBattleTextShown(true);
		}

		public void ShowBossDefeated(StoryEvent bossDefeatedStoryEvent)
		{
			base.StartCoroutine(this.BossDefeatedSequence(bossDefeatedStoryEvent));
		}

		/// <summary>
		/// Each flicker shows the target state for 0.05 s, then the opposite state for 0.05 s, and
		/// the target state is set again at the end. With flickers = 2 this gives on, off, on, off,
		/// on over 0.2 s. When flickering is disabled in the options, the opposite state is skipped
		/// and the elements hold the target state.
		/// </summary>
		public IEnumerator FlickerHoloElements(bool flickerOn, int flickers = 2)
		{
			AudioController.Instance.PlaySound3D("holomap_change_areas", MixerGroup.TableObjectsSFX, base.transform.position, 1f, 0f, new AudioParams.Pitch(AudioParams.Pitch.Variation.Small), null, null, null, false);
			for (int i = 0; i < flickers; i++)
			{
				P03AnimationController.Instance.SetProjectorLightActive(flickerOn);
				this.SetHoloElementsShown(flickerOn);
				yield return new WaitForSeconds(0.05f);
				if (!GameOptions.Options.flickeringDisabled)
				{
					P03AnimationController.Instance.SetProjectorLightActive(!flickerOn);
					this.SetHoloElementsShown(!flickerOn);
				}
				yield return new WaitForSeconds(0.05f);
			}
			P03AnimationController.Instance.SetProjectorLightActive(flickerOn);
			this.SetHoloElementsShown(flickerOn);
			yield break;
		}

		/// <summary>
		/// Toggles renderers rather than GameObjects, including those under inactive children, so
		/// components below the dynamic elements keep running while hidden.
		/// </summary>
		public void SetHoloElementsShown(bool shown)
		{
			List<Renderer> allRenderers = new List<Renderer>(this.dynamicElementsParent.GetComponentsInChildren<Renderer>(true));
			allRenderers.ForEach(delegate(Renderer x)
			{
				x.enabled = shown;
			});
		}

		/// <summary>
		/// Blacks out the screen box emission in both cases; SetSceneColors sets it again the next
		/// time colours are applied. Powering off also clears the screen prefab, resets P03's face
		/// and hides the holo elements.
		/// </summary>
		public void ShowPoweredOn(bool poweredOn)
		{
			this.holoDustParticles.gameObject.SetActive(poweredOn);
			this.screenBoxRenderer.material.SetColor("_EmissionColor", Color.black);
			PlayerMarker.Instance.gameObject.SetActive(poweredOn);
			this.screenGlow.SetActive(poweredOn);
			if (!poweredOn)
			{
				this.ScreenCamera.ClearScreenPrefab();
				P03AnimationController.Instance.SwitchToFace(P03AnimationController.Face.Default, true, true);
				this.SetHoloElementsShown(false);
			}
		}

		/// <summary>
		/// Each call adds another handler that runs when a cursor selection ends. Handlers
		/// accumulate until DisableFullscreenInteractable clears them.
		/// </summary>
		public void SubscribeToFullscreenInteractable(Action action)
		{
			this.fullScreenInteractable.gameObject.SetActive(true);
			this.fullScreenInteractable.CursorSelectEnded += delegate(MainInputInteractable i)
			{
				action();
			};
		}

		public void DisableFullscreenInteractable()
		{
			this.fullScreenInteractable.ClearDelegates();
			this.fullScreenInteractable.gameObject.SetActive(false);
		}

		/// <summary>
		/// Plays the close animation at normalized time 1, which jumps straight to its last frame.
		/// </summary>
		protected override void OnHideMapImmediate()
		{
			this.mapAnim.Play("Map_Close", 0, 1f);
		}

		/// <summary>
		/// The view leaves the map first. The deleted-file dialogue plays once, when a recorded
		/// path no longer exists on disk, and completing the event stops it repeating. When
		/// powered, an area is loaded from the saved position if none is current, and colours are
		/// applied after that. Nodes stay non-interactive until the queued move or the respawn
		/// takes over. With no lives left, the queued move is cancelled and the respawn sequence
		/// runs instead.
		/// </summary>
		protected override IEnumerator UnrollingSequence(float unrollSpeed)
		{
			if (Singleton<ViewManager>.Instance.CurrentView != View.MapDefault)
			{
				Singleton<ViewManager>.Instance.SwitchToView(View.Default, false, false);
			}
			Singleton<TableRuleBook>.Instance.SetOnBoard(false);
			if (!string.IsNullOrEmpty(Part3SaveData.Data.deletedFilePath) && !StoryEventsData.EventCompleted(StoryEvent.PlayerDeletedArchivistFile) && !File.Exists(Part3SaveData.Data.deletedFilePath))
			{
				yield return new WaitForSeconds(0.5f);
				yield return Singleton<TextDisplayer>.Instance.PlayDialogueEvent("ArchivistPlayerDeletedFile", TextDisplayer.MessageAdvanceMode.Input, TextDisplayer.EventIntersectMode.Wait, null, null);
				StoryEventsData.SetEventCompleted(StoryEvent.PlayerDeletedArchivistFile, false, true);
				AchievementManager.Unlock(Achievement.PART3_SPECIAL3);
			}
			if (!this.PoweredOff)
			{
				if (StoryEventsData.EventCompleted(StoryEvent.Part3MetScrybes) && !StoryEventsData.EventCompleted(StoryEvent.Part3PostScrybeMeeting))
				{
					yield return this.PostScrybeMeetingSequence();
				}
				this.dynamicElementsParent.gameObject.SetActive(true);
				yield return new WaitForSeconds(0.1f);
				this.mapAnim.Play("Map_Drop");
				yield return new WaitForEndOfFrame();
				if (Singleton<HoloMapAreaManager>.Instance.CurrentArea == null)
				{
					Singleton<HoloMapAreaManager>.Instance.MoveToAreaDirectly(Part3SaveData.Data.playerPos);
				}
				Singleton<MapNodeManager>.Instance.SetAllNodesInteractable(false);
				yield return new WaitForSeconds(0.25f);
				this.UpdateColors(false);
				P03AnimationController.Instance.ShowProjectingHologram();
				yield return new WaitForSeconds(0.25f);
				Singleton<ViewManager>.Instance.SwitchToView(View.MapDefault, false, false);
				yield return new WaitForSeconds(0.15f);
				AudioController.Instance.PlaySound3D("light_on_loud", MixerGroup.TableObjectsSFX, base.transform.position, 0.7f, 0f, new AudioParams.Pitch(AudioParams.Pitch.Variation.VerySmall), null, null, null, false);
				base.StartCoroutine(this.FlickerHoloElements(true, 2));
				this.screenGlow.SetActive(true);
				if (Part3SaveData.Data.playerLives > 0)
				{
					yield return Singleton<HoloMapAreaManager>.Instance.MoveOnReturnToMap();
				}
				else
				{
					Singleton<HoloMapAreaManager>.Instance.CancelQueuedMove();
					yield return (Singleton<GameFlowManager>.Instance as Part3GameFlowManager).PlayerRespawnSequence();
				}
			}
			else
			{
				// Unpowered, the map drops dark with no area load or flicker. In the dredging-room
				// window, P03 also reminds the player about the camera.
				this.ShowPoweredOn(false);
				this.mapAnim.Play("Map_Drop");
				yield return new WaitForSeconds(0.35f);
				Singleton<ViewManager>.Instance.SwitchToView(View.MapDefault, false, false);
				if (StoryEventsData.EventCompleted(StoryEvent.DredgingRoomUnlocked) && !StoryEventsData.EventCompleted(StoryEvent.Part3MetScrybes))
				{
					yield return Singleton<TextDisplayer>.Instance.PlayDialogueEvent("P03FixCameraReminder", TextDisplayer.MessageAdvanceMode.Input, TextDisplayer.EventIntersectMode.Wait, null, null);
				}
			}
			yield break;
		}

		/// <summary>
		/// When powered, colours are reset from battle red, the battle text is hidden and the
		/// elements flicker off. Fast travel is then left at once, so the area and marker are
		/// restored for next time. The close animation plays from its start in both branches.
		/// </summary>
		protected override IEnumerator RerollingSequence()
		{
			if (!this.PoweredOff)
			{
				this.UpdateColors(false);
				this.ScreenCamera.SetBattleTextShown(false);
				Singleton<ViewManager>.Instance.SwitchToView(View.Default, false, false);
				yield return this.FlickerHoloElements(false, 2);
				this.screenGlow.SetActive(false);
				P03AnimationController.Instance.SwitchToFace(P03AnimationController.Face.Default, true, true);
				yield return new WaitForSeconds(0.15f);
				this.ToggleFastTravelActive(false, true);
				this.SetHoloElementsShown(false);
			}
			this.mapAnim.Play("Map_Close", 0, 0f);
			yield break;
		}

		/// <summary>
		/// Keeps the boss room position, jumps to the world start area to reveal the object whose
		/// ActiveIfStoryFlag matches the defeated boss's event, then returns. The object is hidden
		/// first so it can appear after 1.25 s with a sound and a camera shake.
		/// </summary>
		private IEnumerator BossDefeatedSequence(StoryEvent bossDefeatedStoryEvent)
		{
			Part3SaveData.WorldPosition bossRoomPos = Part3SaveData.Data.playerPos;
			Singleton<HoloMapAreaManager>.Instance.MoveToAreaDirectly(Part3SaveData.WORLD_START_POS);
			Singleton<HoloMapAreaManager>.Instance.CurrentArea.HideDirectionNodes();
			Singleton<MapNodeManager>.Instance.SetAllNodesInteractable(false);
			PlayerMarker.Instance.Hide(true);
			GameObject torrentObj = null;
			foreach (ActiveIfStoryFlag activeIfStoryFlag in Singleton<HoloMapAreaManager>.Instance.CurrentArea.GetComponentsInChildren<ActiveIfStoryFlag>())
			{
				if (activeIfStoryFlag.StoryFlag == bossDefeatedStoryEvent)
				{
					torrentObj = activeIfStoryFlag.gameObject;
					torrentObj.SetActive(false);
				}
			}
			yield return new WaitForSeconds(1.25f);
			torrentObj.SetActive(true);
			AudioController.Instance.PlaySound3D("uberbot_beam_activate#2", MixerGroup.TableObjectsSFX, HoloGameMap.Instance.transform.position, 1f, 0f, null, null, null, null, false).spatialBlend = 0.5f;
			Singleton<CameraEffects>.Instance.Shake(0.1f, 0.1f);
			yield return new WaitForSeconds(2.5f);
			Singleton<HoloMapAreaManager>.Instance.MoveToAreaDirectly(bossRoomPos);
			PlayerMarker.Instance.Show();
			PlayerMarker.Instance.TurnToFacePoint(Vector3.forward * 10f, 0f);
			Singleton<MapNodeManager>.Instance.SetAllNodesInteractable(false);
			Singleton<HoloMapAreaManager>.Instance.CurrentArea.BossNode.DeactivateLootNodes();
			// After the fourth boss, the final dialogue plays and the loot nodes are cancelled;
			// otherwise the boss node spews its loot. Node interaction comes back only after
			// either path finishes.
			if (Part3SaveData.GetNumBossesDefeated() == 4)
			{
				yield return new WaitForSeconds(1.5f);
				yield return Singleton<TextDisplayer>.Instance.PlayDialogueEvent("Part3FinalUberbot", TextDisplayer.MessageAdvanceMode.Input, TextDisplayer.EventIntersectMode.Wait, null, null);
				Singleton<HoloMapAreaManager>.Instance.CurrentArea.BossNode.CancelLootNodes();
			}
			else
			{
				yield return new WaitForSeconds(1f);
				yield return Singleton<HoloMapAreaManager>.Instance.CurrentArea.BossNode.SpewLoot();
			}
			Singleton<MapNodeManager>.Instance.SetAllNodesInteractable(true);
			(Singleton<GameFlowManager>.Instance as Part3GameFlowManager).DisableTransitionToFirstPerson = false;
			yield break;
		}

		/// <summary>
		/// Completes the event that UnrollingSequence checks, so this plays once, and then powers
		/// the map back on.
		/// </summary>
		private IEnumerator PostScrybeMeetingSequence()
		{
			yield return new WaitForSeconds(1f);
			Singleton<ViewManager>.Instance.SwitchToView(View.Default, false, true);
			yield return new WaitForSeconds(1f);
			yield return Singleton<TextDisplayer>.Instance.PlayDialogueEvent("P03PostScrybesMeeting", TextDisplayer.MessageAdvanceMode.Input, TextDisplayer.EventIntersectMode.Wait, null, null);
			yield return new WaitForSeconds(0.25f);
			StoryEventsData.SetEventCompleted(StoryEvent.Part3PostScrybeMeeting, false, true);
			HoloGameMap.Instance.ShowPoweredOn(true);
			yield break;
		}

		/// <summary>
		/// Reacts only to moves between the map view and deck review, in either direction. Node
		/// input is blocked while the deck is shown and restored when it closes, and the null
		/// checks cover the case where no node manager exists.
		/// </summary>
		private void OnViewChanged(View newView, View oldView)
		{
			if (oldView == View.MapDefault && newView == View.MapDeckReview)
			{
				if (Singleton<MapNodeManager>.Instance != null)
				{
					Singleton<MapNodeManager>.Instance.SetAllNodesInteractable(false);
				}
				Singleton<DeckReviewSequencer>.Instance.SetDeckReviewShown(true, base.transform, this.DefaultPosition, true);
				return;
			}
			if (oldView == View.MapDeckReview && newView == View.MapDefault)
			{
				Singleton<DeckReviewSequencer>.Instance.SetDeckReviewShown(false, base.transform, this.DefaultPosition, true);
				if (Singleton<MapNodeManager>.Instance != null)
				{
					Singleton<MapNodeManager>.Instance.SetAllNodesInteractable(true);
				}
			}
		}

		/// <summary>
		/// The dust start colour becomes a random pick between the two colours, and the system is
		/// restarted after the change.
		/// </summary>
		private void SetSceneColors(Color mainColor, Color lightColor)
		{
			P03AnimationController.Instance.SetProjectorLightColor(mainColor);
			Singleton<ExplorableAreaManager>.Instance.SetHangingLightColors(mainColor, lightColor);
			this.screenBoxRenderer.material.SetColor("_EmissionColor", mainColor);
			foreach (Renderer glowPlane in this.screenGlowPlanes)
			{
				glowPlane.material.SetColor("_Color", lightColor);
			}
			ParticleSystem.MainModule main = this.holoDustParticles.main;
			main.startColor = new ParticleSystem.MinMaxGradient(mainColor, lightColor);
			this.holoDustParticles.Stop();
			this.holoDustParticles.Play();
		}

		/// <summary>
		/// One property block is reused for every renderer: each renderer's current block is read,
		/// the three colours are overwritten and the block is written back, so no material
		/// instances are created. Objects tagged as fixed colour are skipped.
		/// </summary>
		private void SetSceneryColors(Color mainColor, Color lightColor)
		{
			Transform sceneryParent = Singleton<HoloMapAreaManager>.Instance.CurrentArea.SceneryParent;
			MaterialPropertyBlock propertyBlock = new MaterialPropertyBlock();
			Color halfFadedMainColor = new Color(mainColor.r, mainColor.g, mainColor.b, 0.5f);
			foreach (Renderer renderer in sceneryParent.GetComponentsInChildren<Renderer>())
			{
				if (!this.RendererFixedColor(renderer.gameObject))
				{
					this.SetSceneryColor(renderer, propertyBlock, mainColor, lightColor, halfFadedMainColor);
				}
			}
		}

		/// <summary>
		/// Uncleared area-exit nodes, and ones that will reset bots, get dark red with a bright red
		/// rim and a 0.25-alpha fill, whatever colours are passed in. All other nodes use the given
		/// colours with the fill at half alpha.
		/// </summary>
		private void SetNodeColors(Color mainColor, Color lightColor)
		{
			foreach (HoloMapNode holoMapNode in this.dynamicElementsParent.GetComponentsInChildren<HoloMapNode>())
			{
				if (!this.RendererFixedColor(holoMapNode.gameObject))
				{
					if (holoMapNode is MoveHoloMapAreaNode && (!(holoMapNode as MoveHoloMapAreaNode).Cleared || (holoMapNode as MoveHoloMapAreaNode).WillResetBots))
					{
						holoMapNode.SetDefaultColor(GameColors.Instance.darkRed);
						Color light = GameColors.Instance.brightRed;
						light.a = 0.25f;
						foreach (Renderer renderer in holoMapNode.GetComponentsInChildren<Renderer>())
						{
							this.SetNodeColor(renderer, GameColors.Instance.darkRed, GameColors.Instance.brightRed, light);
						}
					}
					else
					{
						holoMapNode.SetDefaultColor(mainColor);
						Color halfFadedMainColor = mainColor;
						halfFadedMainColor.a = 0.5f;
						foreach (Renderer nodeRenderer in holoMapNode.GetComponentsInChildren<Renderer>())
						{
							this.SetNodeColor(nodeRenderer, mainColor, lightColor, halfFadedMainColor);
						}
					}
				}
			}
		}

		/// <summary>
		/// Either tag opts the object out of recolouring. For nodes, only the node's own object is
		/// checked, not its child renderers.
		/// </summary>
		private bool RendererFixedColor(GameObject g)
		{
			return g.tag == "HoloMapFixedColor" || g.tag == "HoloMapFixedNoShadow";
		}

		/// <summary>
		/// Uses r.materials, which gives the renderer its own material instances, and sets only the
		/// properties each shader declares.
		/// </summary>
		private void SetNodeColor(Renderer r, Color mainColor, Color lightColor, Color halfFadedMainColor)
		{
			foreach (Material material in r.materials)
			{
				if (material.HasProperty("_MainColor"))
				{
					material.SetColor("_MainColor", mainColor);
				}
				if (material.HasProperty("_RimColor"))
				{
					material.SetColor("_RimColor", lightColor);
				}
				if (material.HasProperty("_Color"))
				{
					material.SetColor("_Color", halfFadedMainColor);
				}
			}
		}

		/// <summary>
		/// Unlike SetNodeColor, this sets all three colours without checking whether the shader has
		/// them.
		/// </summary>
		private void SetSceneryColor(Renderer r, MaterialPropertyBlock propertyBlock, Color mainColor, Color lightColor, Color halfFadedMainColor)
		{
			r.GetPropertyBlock(propertyBlock);
			propertyBlock.SetColor("_MainColor", mainColor);
			propertyBlock.SetColor("_RimColor", lightColor);
			propertyBlock.SetColor("_Color", halfFadedMainColor);
			r.SetPropertyBlock(propertyBlock);
		}

		[SerializeField]
		private HoloMapScreenCamera screenCamera;

		[SerializeField]
		private GenericMainInputInteractable fullScreenInteractable;

		[SerializeField]
		private GameObject screenGlow;

		[SerializeField]
		private List<Renderer> screenGlowPlanes;

		[SerializeField]
		private Renderer screenBoxRenderer;

		[SerializeField]
		private ParticleSystem holoDustParticles;

		[SerializeField]
		private HoloFastTravelMap fastTravelMap;

		[SerializeField]
		private Renderer gridLayerRenderer;
	}
}
