/*
 * Builds pieces of the wizard duel and the Telegrapher's card-sending sequence by hand and checks
 * them in isolation. In the wizard duel, the stone life counters replace the scales, and a hit of
 * 12 shows as 388 on three numeral meshes. The portrait slot manager gives a summoned wizard card
 * its 3D portrait and stat meshes, and the card's death removes the portrait. In the Telegrapher's
 * phase two, a card is built and sent, and the remote player's reported success ends the battle in
 * the Telegrapher's surrender. The digit meshes are named "0" to "9", so every shown number is
 * read back from mesh names.
 */
using System.Collections.Generic;
using System.Linq;
using DiskCardGame;
using Tests.Battle;
using UnityEngine;
using Xunit;

namespace Tests.Bosses
{
    public class WizardDuelTests : EngineTest
    {
        /// <summary>
        /// The duel table of the wizard's scene: the life manager with its two stone counters
        /// (three numerals each, ten digit meshes) in place of the scales.
        /// </summary>
        private static BattleScene DuelTable()
        {
            BossTable.LearnAllMechanics();
            BattleScene.SetDeck("Squirrel", "Squirrel", "Squirrel", "Squirrel", "Squirrel", "Squirrel", "Squirrel", "Squirrel");
            return BattleScene.BuildScene("finale_magnificus", s =>
            {
                // The scene's own life manager is destroyed at once and replaced by the Magnificus
                // one, which is stored back into s.Life.
                Object.DestroyImmediate(s.Life);
                GameObject lifeObj = BattleScene.Obj("MagnificusLifeManager");
                // Mesh i is named i, so the mesh on a numeral reads back as its digit; Shown
                // depends on this.
                List<Mesh> digits = new List<Mesh>();
                for (int i = 0; i < 10; i++)
                {
                    digits.Add(new Mesh { name = i.ToString() });
                }
                MagnificusLifeManager life = lifeObj.AddComponent<MagnificusLifeManager>();
                // Both counters share the one list of digit meshes.
                BattleScene.SetField(life, "playerLifeCounter", Counter("PlayerCounter", lifeObj.transform, digits));
                BattleScene.SetField(life, "opponentLifeCounter", Counter("OpponentCounter", lifeObj.transform, digits));
                s.Life = life;
            });
        }

        private static LifeTotalCounter3D Counter(string name, Transform parent, List<Mesh> digits)
        {
            GameObject obj = BattleScene.Obj(name, parent);
            // Numerals are added in order Numeral0 to Numeral2, and Shown concatenates them in
            // that list order, so "400" means 4, 0 and 0 in that order.
            List<MeshFilter> numerals = new List<MeshFilter>();
            for (int i = 0; i < 3; i++)
            {
                numerals.Add(BattleScene.Obj("Numeral" + i, obj.transform).AddComponent<MeshFilter>());
            }
            LifeTotalCounter3D counter = obj.AddComponent<LifeTotalCounter3D>();
            BattleScene.SetField(counter, "numerals", numerals);
            BattleScene.SetField(counter, "numeralMeshes", digits);
            return counter;
        }

        /// <summary>
        /// Concatenates the mesh name of each numeral, turning the counter's current meshes back
        /// into a digit string.
        /// </summary>
        private static string Shown(LifeTotalCounter3D counter)
        {
            string text = "";
            foreach (MeshFilter numeral in Get<List<MeshFilter>>(counter, "numerals"))
            {
                text += numeral.mesh.name;
            }
            return text;
        }

        [Fact]
        public void AHitOnTheWizardTicksHisLifeCounterDownFromFourHundred()
        {
            BattleScene scene = DuelTable();
            EncounterData encounter = new EncounterData();
            // The opponent's turn plan is built from the wizard battle blueprint at difficulty 10.
            encounter.opponentTurnPlan = EncounterBuilder.BuildOpponentTurnPlan(ResourceBank.Get<EncounterBlueprintData>("Data/EncounterBlueprints/Finale/Magnificus_WizardBattle"), 10);
            // The game is started directly with the encounter and the sequencer named by its
            // string, without going through a map node.
            scene.Turns.StartGame(encounter, "FinaleWizardBattleSequencer");
            BossTable.Until(() => scene.PlayerCanAct);
            MagnificusLifeManager life = MagnificusLifeManager.Instance;
            // Before any hit, the wizard's counter reads 400.
            Assert.Equal("400", Shown(life.OpponentCounter));
            CardSlot open = scene.OpponentSlots.Find(x => x.Card == null);
            // The Wolf goes in the player lane opposite the first open opponent lane, with attack
            // raised by 9.
            scene.PutCard("Wolf", scene.PlayerSlots[open.Index], i => i.Mods.Add(new CardModificationInfo(9, 0)));

            scene.RingBell();
            // Waits until the player's turn is over or the game has ended, so the attack has
            // resolved.
            BossTable.Until(() => !scene.Turns.IsPlayerTurn || scene.Turns.GameEnded);

            // The Wolf deals 3 + 9 = 12, so 400 - 12 = 388, and the counter's numerals read the
            // same.
            Assert.Equal(388, life.OpponentLife);
            Assert.Equal("388", Shown(life.OpponentCounter));
            // The player's life stays at 400, since no damage comes back in this turn.
            Assert.Equal(400, life.PlayerLife);
            Assert.Equal(0, life.Balance);
            AssertNoEngineErrors();
        }
    }
}

namespace Tests.Bosses
{
    /// <summary>
    /// Checks that a wizard card created in a slot summons its 3D portrait with the card's stats,
    /// and that the card's death removes the portrait. AddPortraits wires a scene with the parts
    /// the portrait code reads.
    /// </summary>
    public class WizardPortraitTests : EngineTest
    {
        /// <summary>
        /// A portrait slot beside each card slot, its manager, the wizard card prefab (its
        /// animation goes through the portrait) and the 3D portrait of "Automaton".
        /// </summary>
        private static void AddPortraits(BattleScene s)
        {
            // The card prefab gets a collider, PlayableCard and an animation child with a
            // WizardCardAnimationController. Setting it as the spawner's playable card prefab
            // makes cards created in slots use it, which the cast in the test relies on.
            GameObject card = BattleScene.Obj("WizardCard");
            card.AddComponent<BoxCollider>();
            card.AddComponent<PlayableCard>();
            GameObject animObj = BattleScene.Obj("Anim", card.transform);
            WizardCardAnimationController cardAnim = animObj.AddComponent<WizardCardAnimationController>();
            BattleScene.SetField(cardAnim, "anim", animObj.AddComponent<Animator>());
            BattleScene.SetField(cardAnim, "cardRenderer", BattleScene.Obj("CardBase", animObj.transform).AddComponent<MeshRenderer>());
            BattleScene.SetField(s.Spawner, "playableCardPrefab", EngineHost.MakePrefab(card));

            GameObject portrait = BattleScene.Obj("Wizard3DPortrait_Automaton");
            WizardBattle3DPortrait portraitComponent = portrait.AddComponent<WizardBattle3DPortrait>();
            BattleScene.SetField(portraitComponent, "anim", BattleScene.Obj("Model", portrait.transform).AddComponent<Animator>());
            BattleScene.SetField(portraitComponent, "dustParticles", BattleScene.Obj("Dust", portrait.transform).AddComponent<ParticleSystem>());
            // The portrait is registered under the prefab path ending in Automaton, matching the
            // card the test creates.
            UnityEngine.Resources.Register("Prefabs/FinaleMagnificus/Wizard3DPortrait_Automaton", EngineHost.MakePrefab(portrait));

            // The digit meshes are named "0" to "9" again, so the slots' attack and health meshes
            // read back as numbers.
            List<Mesh> digits = new List<Mesh>();
            for (int i = 0; i < 10; i++)
            {
                digits.Add(new Mesh { name = i.ToString() });
            }
            // There is one portrait slot per card slot on each side, built from the same digit
            // list, and the border renderer list is empty.
            WizardPortraitSlotManager manager = BattleScene.Obj("PortraitSlots").AddComponent<WizardPortraitSlotManager>();
            BattleScene.SetField(manager, "playerSlots", s.PlayerSlots.ConvertAll(x => PortraitSlot(x, digits)));
            BattleScene.SetField(manager, "opponentSlots", s.OpponentSlots.ConvertAll(x => PortraitSlot(x, digits)));
            BattleScene.SetField(manager, "slotBorderRenderers", new List<Renderer>());
        }

        private static WizardBattlePortraitSlot PortraitSlot(CardSlot cardSlot, List<Mesh> digits)
        {
            // Each portrait slot is a new root object named after its card slot. Its children hold
            // the queued card, a stats panel with the ability icon, attack and health mesh
            // filters, and a glow with particles, a quad and one edge renderer.
            GameObject obj = BattleScene.Obj("PortraitSlot" + cardSlot.name);
            WizardBattlePortraitSlot slot = obj.AddComponent<WizardBattlePortraitSlot>();
            BattleScene.SetField(slot, "cardSlot", cardSlot);
            BattleScene.SetField(slot, "queueCardParent", BattleScene.Obj("QueueCard", obj.transform).transform);
            GameObject stats = BattleScene.Obj("Stats", obj.transform);
            BattleScene.SetField(slot, "statsPanelParent", stats.transform);
            GameObject icon = BattleScene.Obj("AbilityIcon", stats.transform);
            icon.AddComponent<BoxCollider>();
            // The ability icon gets a collider alongside its interactable and its mesh filter.
            BattleScene.SetField(slot, "abilityIconInteractable", icon.AddComponent<GenericAltInputInteractable>());
            BattleScene.SetField(slot, "abilityMeshFilter", icon.AddComponent<MeshFilter>());
            BattleScene.SetField(slot, "attackMeshFilter", BattleScene.Obj("Attack", BattleScene.Obj("AttackParent", stats.transform).transform).AddComponent<MeshFilter>());
            BattleScene.SetField(slot, "healthMeshFilter", BattleScene.Obj("Health", BattleScene.Obj("HealthParent", stats.transform).transform).AddComponent<MeshFilter>());
            BattleScene.SetField(slot, "statPanelShadows", new List<Renderer>());
            // numberMeshes is the shared digit list, which is what turns a stat value into a mesh
            // named after it.
            BattleScene.SetField(slot, "numberMeshes", digits);
            GameObject glow = BattleScene.Obj("Glow", obj.transform);
            BattleScene.SetField(slot, "glowSlotParent", glow.transform);
            BattleScene.SetField(slot, "glowSlotParticles", glow.AddComponent<ParticleSystem>());
            BattleScene.SetField(slot, "glowQuadRenderer", BattleScene.Obj("Quad", glow.transform).AddComponent<MeshRenderer>());
            BattleScene.SetField(slot, "glowEdgeRenderers", new List<Renderer> { BattleScene.Obj("Edge", glow.transform).AddComponent<MeshRenderer>() });
            return slot;
        }

        [Fact]
        public void AWizardCardResolvingSummonsItsPortraitWithItsStatsAndItsDeathRemovesIt()
        {
            BossTable.LearnAllMechanics();
            BattleScene scene = BattleScene.BuildScene("finale_magnificus", AddPortraits);
            // The portrait slot for opponent lane 1 is fetched before the card exists there.
            WizardBattlePortraitSlot slot = Singleton<WizardPortraitSlotManager>.Instance.GetPortraitSlotForCardSlot(scene.OpponentSlots[1]);

            scene.Run(scene.Board.CreateCardInSlot(CardLoader.GetCardByName("Automaton"), scene.OpponentSlots[1]));
            // Two seconds give the summoning sequence time to finish before the portrait is
            // checked.
            EngineHost.RunSeconds(2f);

            PlayableCard card = scene.OpponentSlots[1].Card;
            Assert.NotNull(slot.WizardPortrait);
            // The slot and the card's animation controller must reference the same portrait
            // object.
            Assert.Same(slot.WizardPortrait, ((WizardCardAnimationController)card.Anim).WizardPortrait);
            Assert.True(Get<Transform>(slot, "statsPanelParent").gameObject.activeSelf);
            // Both stats read "2" through the digit mesh names.
            Assert.Equal("2", Get<MeshFilter>(slot, "attackMeshFilter").mesh.name);
            Assert.Equal("2", Get<MeshFilter>(slot, "healthMeshFilter").mesh.name);

            WizardBattle3DPortrait portrait = slot.WizardPortrait;
            // The portrait is held before the death, because the slot may no longer point at it
            // afterwards; the Unity null check then shows it was destroyed.
            scene.Run(card.Die(false));
            EngineHost.RunSeconds(1.5f);
            Assert.True(portrait == null);
            AssertNoEngineErrors();
        }
    }
}

namespace Tests.Bosses
{
    /// <summary>
    /// Checks the Telegrapher's phase two: the player builds a card on the build-a-card screen and
    /// sends it, then the remote status is set to received and then succeeded. The test expects the
    /// boss to surrender and the player to win. AddSendCardPrefabs registers the screen, the Part 3
    /// selectable card and the wifi icon as prefabs.
    /// </summary>
    public class TelegrapherSendCardTests : EngineTest
    {
        /// <summary>
        /// A null parent gives a root object.
        /// </summary>
        private static GameObject Obj(string name, GameObject parent)
        {
            return BattleScene.Obj(name, parent == null ? null : parent.transform);
        }

        /// <summary>
        /// Builds an up/down control with the given maximum value, up and down buttons and their
        /// sprites as children.
        /// </summary>
        private static UpDownScreenButtons UpDown(GameObject parent, string name, int max)
        {
            GameObject obj = Obj(name, parent);
            UpDownScreenButtons buttons = obj.AddComponent<UpDownScreenButtons>();
            BattleScene.SetField(buttons, "maxValue", max);
            BattleScene.SetField(buttons, "upButton", Obj("Up", obj).AddComponent<GenericMainInputInteractable>());
            BattleScene.SetField(buttons, "downButton", Obj("Down", obj).AddComponent<GenericMainInputInteractable>());
            BattleScene.SetField(buttons, "upSprite", Obj("UpSprite", obj).AddComponent<SpriteRenderer>());
            BattleScene.SetField(buttons, "downSprite", Obj("DownSprite", obj).AddComponent<SpriteRenderer>());
            return buttons;
        }

        /// <summary>
        /// The telegrapher's build-a-card screen (cost and stats stages, the card preview and the
        /// confirm button), the Part 3 table card that shows what is sent, and the wifi icon.
        /// </summary>
        private static void AddSendCardPrefabs(Part3Table t)
        {
            GameObject screenObj = Obj("BuildACardScreen_Telegrapher", null);
            BuildACardScreen screen = screenObj.AddComponent<BuildACardScreen>();
            BattleScene.SetField(screen, "anim", screenObj.AddComponent<Animator>());
            // Each arrow gets a collider and a HighlightedInteractable with an empty highlight
            // list, and is stored in the screen field of the same name.
            foreach (string arrow in new[] { "leftArrow", "rightArrow" })
            {
                GameObject arrowObj = Obj(arrow, screenObj);
                arrowObj.AddComponent<BoxCollider>();
                HighlightedInteractable arrowButton = arrowObj.AddComponent<HighlightedInteractable>();
                BattleScene.SetField(arrowButton, "highlightRenderers", new List<Renderer>());
                BattleScene.SetField(screen, arrow, arrowButton);
            }
            GameObject cardObj = Obj("Card", screenObj);
            P03FaceCardDisplayer displayer = cardObj.AddComponent<P03FaceCardDisplayer>();
            // The preview's attack and health texts each carry a BlinkColor.
            foreach (string stat in new[] { "attackText", "healthText" })
            {
                TMPro.TextMeshPro text = Obj(stat, cardObj).AddComponent<TMPro.TextMeshPro>();
                text.gameObject.AddComponent<BlinkColor>();
                BattleScene.SetField(displayer, stat, text);
            }
            BattleScene.SetField(displayer, "portraitRenderer", Obj("Portrait", cardObj).AddComponent<SpriteRenderer>());
            BattleScene.SetField(displayer, "abilityIcons", Obj("Icons", cardObj).AddComponent<CardAbilityIcons>());
            BattleScene.SetField(displayer, "energyBars", new List<SpriteRenderer>());
            BattleScene.SetField(screen, "cardDisplayer", displayer);
            List<GameObject> stages = new List<GameObject>();
            List<GameObject> stageSprites = new List<GameObject>();
            // Seven stages, indexes 0 to 6, each with its own interactable parent and sprite
            // parent.
            for (int i = 0; i < 7; i++)
            {
                stages.Add(Obj("Stage" + i, screenObj));
                stageSprites.Add(Obj("StageSprites" + i, screenObj));
            }
            BattleScene.SetField(screen, "stageInteractableParents", stages);
            BattleScene.SetField(screen, "stageSpriteParents", stageSprites);
            // The energy control, maximum 6, sits under stage 1, while the attack and health
            // controls, maximum 5 each, sit under stage 2.
            BattleScene.SetField(screen, "energyButtons", UpDown(stages[1], "Energy", 6));
            BattleScene.SetField(screen, "energyRenderers", new List<SpriteRenderer>());
            BattleScene.SetField(screen, "attackButtons", UpDown(stages[2], "Attack", 5));
            BattleScene.SetField(screen, "healthButtons", UpDown(stages[2], "Health", 5));
            foreach (string text in new[] { "statPointsText", "attackText", "healthText", "confirmText", "confirmScreenTitle" })
            {
                BattleScene.SetField(screen, text, Obj(text, screenObj).AddComponent<TMPro.TextMeshPro>());
            }
            // The ability, portrait and name controls and the name texts are given as empty lists.
            BattleScene.SetField(screen, "abilityButtons", new List<AbilityScreenButton>());
            BattleScene.SetField(screen, "portraitButtons", new List<UpDownScreenButtons>());
            BattleScene.SetField(screen, "nameButtons", new List<UpDownScreenButtons>());
            BattleScene.SetField(screen, "nameTexts", new List<TMPro.TextMeshPro>());
            GameObject confirm = Obj("Confirm", screenObj);
            confirm.AddComponent<BoxCollider>();
            // The confirm button needs a collider to be clicked.
            BattleScene.SetField(screen, "confirmButton", confirm.AddComponent<GenericMainInputInteractable>());
            BattleScene.SetField(screen, "confirmFrame", Obj("ConfirmFrame", screenObj).AddComponent<SpriteRenderer>());
            UnityEngine.Resources.Register("Prefabs/SpecialNodeSequences/BuildACardScreen_Telegrapher", EngineHost.MakePrefab(screenObj));

            // The Part 3 selectable card has a collider and an animation child whose hologram and
            // crack lists are empty.
            GameObject card = Obj("SelectableCard_Part3", null);
            card.AddComponent<BoxCollider>();
            SelectableCard selectable = card.AddComponent<SelectableCard>();
            GameObject animObj = Obj("Anim", card);
            DiskCardAnimationController anim = animObj.AddComponent<DiskCardAnimationController>();
            BattleScene.SetField(anim, "anim", animObj.AddComponent<Animator>());
            BattleScene.SetField(anim, "cardRenderer", Obj("CardBase", animObj).AddComponent<MeshRenderer>());
            BattleScene.SetField(anim, "cracks", new List<GameObject>());
            BattleScene.SetField(anim, "renderersToHologram", new List<Renderer>());
            BattleScene.SetField(anim, "disableForHologram", new List<Renderer>());
            BattleScene.SetField(selectable, "animationParent", animObj.transform);
            UnityEngine.Resources.Register("Prefabs/Cards/SelectableCard_Part3", EngineHost.MakePrefab(card));
            // The wifi icon is an empty object. Unity names instances of a prefab after it with a
            // suffix, which is why the test looks for names starting with "WifiIcon".
            UnityEngine.Resources.Register("Prefabs/Environment/WifiIconAnimation", EngineHost.MakePrefab(Obj("WifiIcon", null)));
        }

        [Fact]
        public void InPhaseTwoTheSentCardsRemoteWinBeatsTheTelegrapher()
        {
            BattleScene.FillDeck(Part3SaveData.Data.deck, "Automaton", "Automaton", "Automaton", "Automaton", "Automaton", "Automaton", "Automaton", "Automaton");
            Part3SaveData.Data.riggedDraws.Clear();
            Part3Table table = Part3Table.Build(AddSendCardPrefabs);
            BattleScene scene = table.Scene;
            scene.StartBattle(BossTable.BossNode(Opponent.Type.TelegrapherBoss), false);
            BossTable.Until(() => scene.PlayerCanAct);

            // A throwaway BossTable wraps the scene only to reach its opponent-damage helper,
            // which leads into phase two and the build-a-card screen.
            new BossTable { Scene = scene }.DamageOpponent();
            BuildACardScreen screen = null;
            // The lambda assigns screen while it waits, so the wait ends only once the screen
            // exists and its right arrow is active.
            BossTable.Until(() => (screen = Object.FindObjectOfType<BuildACardScreen>()) != null && Get<HighlightedInteractable>(screen, "rightArrow").gameObject.activeInHierarchy);
            HighlightedInteractable right = Get<HighlightedInteractable>(screen, "rightArrow");
            // Five clicks of the right arrow, for stages 1 to 5, each waiting for the arrow to be
            // active again first.
            for (int stage = 1; stage < 6; stage++)
            {
                BossTable.Until(() => right.gameObject.activeInHierarchy);
                scene.Click(right);
            }
            GenericMainInputInteractable confirm = Get<GenericMainInputInteractable>(screen, "confirmButton");
            BossTable.Until(() => confirm.gameObject.activeInHierarchy);
            scene.Click(confirm);
            TelegrapherBossOpponent boss = (TelegrapherBossOpponent)scene.Turns.Opponent;
            // Waits until the boss has stored a non-empty id for the sent card.
            BossTable.Until(() => !string.IsNullOrEmpty(Get<string>(boss, "sentCardId")));
            string sent = Get<string>(boss, "sentCardId");

            // The other player receives the card, then wins their fight with it.
            NetworkManager.SetTeleCardStatus(sent, NetworkManager.TeleCardStatus.PlayerReceived, null, null);
            // Waits for the wifi icon to appear after the received status, before reporting
            // success.
            BossTable.Until(() => Object.FindObjectsOfType<GameObject>().Any(x => x.name.StartsWith("WifiIcon")));
            NetworkManager.SetTeleCardStatus(sent, NetworkManager.TeleCardStatus.PlayerSucceeded, null, null);
            // The 20000 limit gives the surrender sequence time to end the game.
            BossTable.Until(() => scene.Turns.GameEnded, 20000);

            // The battle ends with the boss surrendered and the player counted as the winner.
            Assert.True(boss.Surrendered);
            Assert.True(scene.Turns.PlayerWon);
            AssertNoEngineErrors();
        }
    }
}
