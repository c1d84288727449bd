/*
 * Builds the sanctum scene that follows a run, on top of BossTable. Build hands BossTable.Build a
 * callback that adds the first person rig, screen colour, rule book and cracked lens, and then
 * calls BuildSanctum. BuildSanctum makes the death card sequencer and the sanctum sequencer and
 * wires their private fields through TableScene.Set, passing the death card sequencer to the
 * sanctum sequencer. The public fields give tests the pieces they click, read or wait on.
 */
using System.Collections.Generic;
using DiskCardGame;
using Tests.Battle;
using Tests.Bosses;
using UnityEngine;
using static Tests.Battle.BattleScene;

namespace Tests.Run
{
    /// <summary>
    /// The sanctum scene: the cabin's people and effects (Tests.Bosses.BossTable with the first
    /// person rig), the death card sequencer with its blank card, throw markers and keyboard, and
    /// the sanctum's props as SanctumSceneSequencer's fields name them.
    /// </summary>
    public class SanctumScene
    {
        public BossTable Table;
        public SanctumSceneSequencer Sanctum;
        public DeathCardCreationSequencer DeathCards;
        /// <summary>
        /// DeathCard and VictoryCard are the cards made by HeldCard. Each sits under its own
        /// inactive holder, so it is hidden until its holder is activated.
        /// </summary>
        public SelectableCard DeathCard;
        public SelectableCard VictoryCard;

        public static SanctumScene Build()
        {
            SanctumScene s = new SanctumScene();
            s.Table = BossTable.Build(t =>
            {
                t.Scene.BuildFirstPersonRig();
                TableScene.EnsureScreenColor();
                TableScene.BuildRuleBook();
                ScreenEffectsLayer effects = Object.FindObjectOfType<UIManager>().GetComponentInChildren<ScreenEffectsLayer>();
                CrackedLensEffect lens = Child<CrackedLensEffect>("CrackedLens", effects.transform);
                TableScene.Set(lens, "lensOverlay", Obj("LensOverlay", lens.transform));
                TableScene.Set(lens, "shutterAnim", lens.gameObject.AddComponent<Animator>());
                s.BuildSanctum();
            });
            return s;
        }

        /// <summary>
        /// Returns the card, not the holder; the holder stays reachable as the card's parent. The
        /// holder gets an Animation component and starts inactive.
        /// </summary>
        private SelectableCard HeldCard(string name, Transform parent)
        {
            GameObject holder = Obj(name + "Holder", parent);
            holder.AddComponent<Animation>();
            holder.SetActive(false);
            SelectableCard card = Object.Instantiate(TableScene.SelectableCardTemplate()).GetComponent<SelectableCard>();
            // Passing false keeps the template's local position and rotation relative to the
            // holder.
            card.transform.SetParent(holder.transform, false);
            return card;
        }

        private void BuildSanctum()
        {
            GameObject obj = Obj("DeathCardCreation");
            DeathCards = obj.AddComponent<DeathCardCreationSequencer>();
            TableScene.Set(DeathCards, "selectableCardPrefab", TableScene.SelectableCardTemplate());
            DeathCard = HeldCard("DeathCard", obj.transform);
            VictoryCard = HeldCard("VictoryCard", obj.transform);
            TableScene.Set(DeathCards, "deathCard", DeathCard);
            TableScene.Set(DeathCards, "deathcardVictory", VictoryCard);
            List<Transform> markers = new List<Transform>();
            // Three throw markers at x -1.5, 0 and 1.5, one for each thrown card.
            for (int i = 0; i < 3; i++)
            {
                markers.Add(Obj("Marker" + i, obj.transform, new Vector3(-1.5f + 1.5f * i, 0f, 0f)).transform);
            }
            TableScene.Set(DeathCards, "cardPositionMarkers", markers);
            TableScene.Set(DeathCards, "keyboardInput", obj.AddComponent<KeyboardInputHandler>());
            TableScene.Set(DeathCards, "deathCardFloorMarker", Obj("FloorMarker", obj.transform).transform);

            GameObject sanctumObj = Obj("Sanctum");
            GameObject flowObj = Obj("GameFlowManager");
            // The object is made inactive before the GameFlowManager is added, so Unity does not
            // run that manager's Awake or OnEnable while it stays inactive.
            flowObj.SetActive(false);
            Sanctum = sanctumObj.AddComponent<SanctumSceneSequencer>();
            TableScene.Set(Sanctum, "gameFlowManager", flowObj.AddComponent<GameFlowManager>());
            TableScene.Set(Sanctum, "deathCardSequencer", DeathCards);
            TableScene.Set(Sanctum, "floorDraggingAnimation", sanctumObj.AddComponent<Animation>());
            // Each camera interactable gets a BoxCollider, because clicks in these tests reach
            // interactables through their colliders.
            foreach (string field in new[] { "lostCamera", "shelfCamera" })
            {
                GameObject cam = Obj(field, sanctumObj.transform);
                cam.AddComponent<BoxCollider>();
                TableScene.Set(Sanctum, field, cam.AddComponent<MainInputInteractable>());
            }
            // The new game card object serves as both the card and its CabinInteractable, with a
            // collider for clicks.
            GameObject newGame = Obj("NewGameCard", sanctumObj.transform);
            newGame.AddComponent<BoxCollider>();
            TableScene.Set(Sanctum, "newGameCardInteractable", newGame.AddComponent<CabinInteractable>());
            TableScene.Set(Sanctum, "newGameCard", newGame);
            TableScene.Set(Sanctum, "flickerAnim", Child<Animation>("Flicker", sanctumObj.transform));
            TableScene.Set(Sanctum, "flickeringMainLight", Child<Light>("MainLight", sanctumObj.transform));
            TableScene.Set(Sanctum, "flickeringCardLight", Child<Light>("CardLight", sanctumObj.transform));
            TableScene.Set(Sanctum, "door", Obj("Door", sanctumObj.transform).transform);
            TableScene.Set(Sanctum, "leshyDeathcard", Obj("LeshyDeathcard", sanctumObj.transform).transform);
            TableScene.Set(Sanctum, "leshyDeathcardShadow", Obj("LeshyDeathcardShadow", sanctumObj.transform));
            TableScene.Set(Sanctum, "leshyDeathcardZoomInteractable", Obj("LeshyDeathcardZoom", sanctumObj.transform));
            TableScene.Set(Sanctum, "postCardTakenLight", Child<Light>("PostCardTakenLight", sanctumObj.transform));
        }
    }
}
