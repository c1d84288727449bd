/*
 * Shows the run's map as a paper scroll on the table. The map data is created in RunState.Run.map
 * the first time MapData is read. Node objects are spawned through the attached MapDataReader for
 * a window that starts just below the current node. Unrolling and rolling up widen or shrink the
 * visible section from its middle each frame. CompleteRegionSequence rolls the map away, moves the
 * run to the next region and shows the new map. Start-up and unrolling both end by letting
 * MapNodeManager put the marker on the current node and enable its neighbours.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace DiskCardGame
{
    public class PaperGameMap : GameMap
    {
        public static PaperGameMap Instance
        {
            get
            {
                return Singleton<GameMap>.Instance as PaperGameMap;
            }
        }

        public PredefinedNodes PredefinedNodes { private get; set; }

        public PredefinedScenery PredefinedScenery { private get; set; }

        public bool ChangingRegion { get; private set; }

        private MapDataReader DataReader
        {
            get
            {
                return GetComponent<MapDataReader>();
            }
        }

        private MapData MapData
        {
            get
            {
                // Reading this property first generates a map when the run has none.
                this.TryInitializeMapData();
                return RunState.Run.map;
            }
        }

        private const float CURRENT_NODE_TO_EDGE_OFFSET = 0.21f;

        [SerializeField]
        private Renderer scrollRenderer;

        private List<GameObject> particleObjects = new List<GameObject>();

        private float mapProgress;


        private void Start()
        {
            // listen for view changes
            Singleton<ViewManager>.Instance.ViewChanged += this.OnViewChanged;

            if (Singleton<MapNodeManager>.Instance != null)
            {
                // Progress has to be computed before GenerateMap, which uses it to choose the
                // window of nodes to spawn.
                UpdateMapProgress();
                GenerateMap();

                // toggle on the visual elements of the map, just not the dynamic foreground ones
                DataReader.ShowMapSection(new Vector2(1f, 1f));

                // set interactable and show a map marker at the current node
                Singleton<MapNodeManager>.Instance.FindAndSetActiveNodeInteractable();
            }
        }

        public IEnumerator CompleteRegionSequence()
        {            
            // ChangingRegion stays true until the new region's map is shown and its nodes are
            // interactable again.
            ChangingRegion = true;
            ViewManager.Instance.Controller.LockState = ViewLockState.Locked;

            yield return new WaitForSeconds(0.8f);

            // Reads the run map's last node as boss battle data; its boss type name, with "Boss"
            // removed, selects the region-complete dialogue event.
            Opponent.Type bossType = (RunState.Run.map.EndNode as BossBattleNodeData).bossType;

            yield return Singleton<TextDisplayer>.Instance.PlayDialogueEvent($"RegionComplete{bossType.ToString().Replace("Boss", "")}");

            // move player over the map edge and hide it
            yield return PlayerMarker.Instance.MoveToPoint(PlayerMarker.Instance.transform.position + Vector3.forward * 2.25f, true);
            yield return this.HideMapSequence();

            // The view is locked again after the hide sequence and stays locked for the rest of
            // the region change.
            ViewManager.Instance.Controller.LockState = ViewLockState.Locked;

            ExplorableAreaManager.Instance.TweenHangingLightColors(GameColors.Instance.gold, GameColors.Instance.gold, 0.25f);

            if (Singleton<FreeTeethSkull>.Instance != null)
            {
                Singleton<FreeTeethSkull>.Instance.RefreshTeeth();
            }

            // The run moves to the next region before the old scenery is destroyed and before the
            // new map is shown, so RunState.CurrentMapRegion refers to the new region from here
            // on.
            RunState.Run.NextRegion();
            DataReader.DestroyScenery();

            if (Singleton<GameFlowManager>.Instance.SpecialSequencer != null)
            {
                yield return Singleton<GameFlowManager>.Instance.SpecialSequencer.RegionCompleted();
            }

            yield return new WaitForSeconds(0.5f);

            yield return Singleton<TextDisplayer>.Instance.PlayDialogueEvent("RegionNext");

            ViewManager.Instance.SwitchToView(View.MapDefault, false, false);
            yield return new WaitForSeconds(0.5f);

            ExplorableAreaManager.Instance.TweenHangingLightColors(RunState.CurrentMapRegion.boardLightColor, RunState.CurrentMapRegion.cardsLightColor, 0.25f);
            RunState.CurrentMapRegion.FadeInAmbientAudio();

            // reveal the new map and generate the new nodes
            yield return this.ShowMapSequence(0.75f);
            // Nodes stay disabled through the region's dialogue and are enabled near the end
            // through FindAndSetActiveNodeInteractable.
            Singleton<MapNodeManager>.Instance.SetAllNodesInteractable(false);

            yield return new WaitForSeconds(1f);

            // show the next region's speech
            yield return Singleton<TextDisplayer>.Instance.PlayDialogueEvent("Region" + RunState.CurrentMapRegion.name);

            // start playing the region's ambient audio
            AudioController.Instance.SetLoopAndPlay((RunState.CurrentRegionTier < 3) ? "gametable_ambience" : "cabin_ambience", 0, true, true);
            // The ambient loop, gametable_ambience below region tier 3 and cabin_ambience from
            // tier 3 up, starts silent and then fades in over one second.
            AudioController.Instance.SetLoopVolumeImmediate(0f, 0);
            AudioController.Instance.FadeInLoop(1f, 1f);

            // make sure interactable is on
            Singleton<MapNodeManager>.Instance.FindAndSetActiveNodeInteractable();
            ViewManager.Instance.Controller.LockState = ViewLockState.Unlocked;
            
            ChangingRegion = false;
        }

        /// <summary>
        /// Stops emission on every spawned particle system so live particles can finish, then
        /// destroys each object after ten seconds, or at once when immediate is set. The list is
        /// then emptied so the next SpawnParticles starts fresh.
        /// </summary>
        public void ClearRegionParticles(bool immediate=false)
        {
            foreach (GameObject particles in particleObjects)
            {
                foreach (ParticleSystem system in particles.GetComponentsInChildren<ParticleSystem>())
                {
                    ParticleSystem.EmissionModule emission = system.emission;
                    emission.rateOverTimeMultiplier = 0f;
                }

                Destroy(particles, immediate ? 0f : 10f);
            }
            particleObjects.Clear();
        }

        protected override IEnumerator UnrollingSequence(float unrollSpeed)
        {
            Singleton<TableRuleBook>.Instance.SetOnBoard(false);

            // Progress and region visuals are updated before the drop animation starts.
            UpdateMapProgress();
            UpdateVisuals();

            mapAnim.speed = 1f;
            mapAnim.Play("Map Drop", 0, 0f);

            yield return new WaitForSeconds(0.25f);
            AudioController.Instance.PlaySound3D("map_unroll", MixerGroup.TableObjectsSFX, transform.position);
            mapAnim.speed = unrollSpeed;
            yield return new WaitForSeconds(0.15f);

            // The dynamic elements are shown before nodes are spawned under them.
            dynamicElementsParent.gameObject.SetActive(true);
            GenerateMap();

            // RollMapData advances by 2 × unrollSpeed per second, so an unrollSpeed of 1 unrolls
            // the map in about half a second.
            yield return this.RollMapData(2f * unrollSpeed, true);

            // now that the map has unrolled, toggle all interactability on
            DataReader.ShowMapSection(new Vector2(0f, 1f));
            DataReader.OnMapUnrollEnd();

            // The special sequencer, if present, runs before the marker is placed and the nodes
            // are enabled.
            if (Singleton<GameFlowManager>.Instance.SpecialSequencer != null)
            {
                yield return Singleton<GameFlowManager>.Instance.SpecialSequencer.PrePlayerMarkerPlacedOnMap();
            }

            Singleton<MapNodeManager>.Instance.FindAndSetActiveNodeInteractable();
        }

        protected override IEnumerator RerollingSequence()
        {
            // Restores the dust particles and clears the region particles before rolling up.
            ClearParticleChanges();

            if (Singleton<MapNodeManager>.Instance != null)
            {
                Singleton<MapNodeManager>.Instance.SetAllNodesInteractable(false);
            }

            mapAnim.speed = 1f;
            mapAnim.Play("Map Close", 0, 0f);

            AudioController.Instance.PlaySound3D("map_roll", MixerGroup.TableObjectsSFX, transform.position);

            yield return new WaitForSeconds(0.05f);
            PlayerMarker.Instance.Hide(false);
            yield return new WaitForSeconds(0.1f);

            DataReader.OnMapRollStart();
            // Rolling in at speed 2.25 shrinks the section to nothing in about 0.44 seconds.
            yield return this.RollMapData(2.25f, false);

            // Ends with a zero-width section at the centre, matching a fully rolled map, and then
            // hides the dynamic elements.
            DataReader.ShowMapSection(new Vector2(0.5f, 0.5f));
            dynamicElementsParent.gameObject.SetActive(false);
        }

        protected override void OnHideMapImmediate()
        {
            ClearParticleChanges();
            // Jumps straight to the end of the take animation instead of playing it.
            mapAnim.Play("Map Take", 0, 1f);
            PlayerMarker.Instance.Hide(true);
        }

        private void UpdateMapProgress()
        {
            mapProgress = 0f;
            NodeData currentNodeData = MapData.nodeData.Find((NodeData x) => x.id == RunState.Run.currentNodeId);
            if (currentNodeData != null)
            {
                // For example, a root at y 0 and a current node at y 0.5 give max(-0.05, 0.29) =
                // 0.29, so GenerateMap spawns the window from 0.29 to 1.29. The progress stays 0
                // when the current node id is not in the map.
                mapProgress = Mathf.Max(MapData.RootNode.position.y - 0.05f, currentNodeData.position.y - CURRENT_NODE_TO_EDGE_OFFSET);
            }
        }

        private void GenerateMap()
        {
            DataReader.SpawnMapObjects(MapData, RunState.Run.currentNodeId, new Vector2(mapProgress, mapProgress + 1f));
        }

        private void TryInitializeMapData()
        {
            if (RunState.Run.map == null)
            {
                // A new map is built for the current region with the arguments 3 and 13 plus any
                // predefined nodes and scenery, and the run starts at its root node.
                RunState.Run.map = MapGenerator.GenerateMap(RunState.CurrentMapRegion, 3, 13, this.PredefinedNodes, this.PredefinedScenery);
                RunState.Run.currentNodeId = RunState.Run.map.RootNode.id;
            }
        }

        /// <summary>
        /// Runs the same steps as Start, without subscribing to view changes.
        /// </summary>
        private void InitializeMap()
        {
            if (Singleton<MapNodeManager>.Instance != null)
            {
                UpdateMapProgress();
                GenerateMap();

                // toggle on the visual elements of the map, just not the dynamic foreground ones
                DataReader.ShowMapSection(new Vector2(1f, 1f));

                // set interactable and show a map marker at the current node
                Singleton<MapNodeManager>.Instance.FindAndSetActiveNodeInteractable();
            }
        }

        private void UpdateVisuals()
        {
            this.UpdateTextures();
            this.SpawnParticles();

            // update camera fog effect
            if (RunState.CurrentMapRegion.fogEnabled)
            {
                // Fog is switched on, with the region's profile and alpha, only for regions that
                // have fog enabled.
                CameraEffects.Instance.SetFogEnabled(true);
                CameraEffects.Instance.SetFogProfile(RunState.CurrentMapRegion.fogProfile);
                CameraEffects.Instance.SetFogAlpha(RunState.CurrentMapRegion.fogAlpha);
                TableVisualEffectsManager.Instance.SetFogPlaneShown(true);
            }

            // update dust particle system
            TableVisualEffectsManager.Instance.SetDustParticlesActive(!RunState.CurrentMapRegion.dustParticlesDisabled);
        }

        private IEnumerator RollMapData(float speed, bool rollOut)
        {
            float multiplier = rollOut ? 1f : -1f;
            float unrollProgress = rollOut ? 0f : 1f;
            while (rollOut ? unrollProgress < 1f : unrollProgress > 0f)
            {
                // Progress maps to a section centred on 0.5. For example, 0.4 shows 0.3 to 0.7,
                // and 1 shows the whole range from 0 to 1.
                float unrollP = unrollProgress * 0.5f;
                DataReader.ShowMapSection(new Vector2(0.5f - unrollP, 0.5f + unrollP));
                yield return new WaitForEndOfFrame();

                // The clamp keeps progress within 0 to 1, so the loop ends exactly at the fully
                // shown or fully hidden state.
                unrollProgress = Mathf.Clamp(unrollProgress + Time.deltaTime * speed * multiplier, 0f, 1f);
            }
        }

        private void UpdateTextures()
        {
            scrollRenderer.material.SetTexture("_MainTex", RunState.CurrentMapRegion.mapAlbedo);
            scrollRenderer.material.SetTexture("_EmissionMap", RunState.CurrentMapRegion.mapEmission);
            scrollRenderer.material.SetColor("_EmissionColor", RunState.CurrentMapRegion.mapEmissionColor);
        }

        private void SpawnParticles()
        {
            foreach (GameObject particlesPrefab in RunState.CurrentMapRegion.mapParticlesPrefabs)
            {
                GameObject particlesObj = Instantiate(particlesPrefab, transform);
                particlesObj.SetActive(true);
                particlesObj.transform.localPosition = Vector3.zero;

                particleObjects.Add(particlesObj);
            }
        }

        private void ClearParticleChanges()
        {
            TableVisualEffectsManager.Instance.SetDustParticlesActive(true);

            ClearRegionParticles(false);
        }

        private void OnViewChanged(View newView, View oldView)
        {
            // Leaving the aerial map view for deck review disables the nodes and lays out the deck
            // review. The reverse change hides the deck review and enables the current node's
            // neighbours again.
            if (oldView == View.MapArial && newView == View.MapDeckReview)
            {
                if (Singleton<MapNodeManager>.Instance != null)
                {
                    Singleton<MapNodeManager>.Instance.SetAllNodesInteractable(false);
                }

                Singleton<DeckReviewSequencer>.Instance.SetDeckReviewShown(true, transform, DefaultPosition, true);
                return;
            }

            if (oldView == View.MapDeckReview && newView == View.MapArial)
            {
                Singleton<DeckReviewSequencer>.Instance.SetDeckReviewShown(false, transform, DefaultPosition, true);

                if (Singleton<MapNodeManager>.Instance != null)
                {
                    Singleton<MapNodeManager>.Instance.FindAndSetActiveNodeInteractable();
                }
            }
        }
    }
}
