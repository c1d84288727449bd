/*
 * Builds in code the special node handler and each event sequencer it drives, runs each event end
 * to end from one event node, and checks Part3SaveData afterwards. The abstract base keeps the
 * built parts in protected fields for the test classes. StartEvent registers the start area with
 * an event node, loads the scene with BuildEvents as its builder, and clicks the node. Pick and
 * ClickFace first wait, within a frame limit, for the card array or the face screen to become
 * clickable, and then click.
 */
using System.Collections.Generic;
using DiskCardGame;
using Tests.Battle;
using Tests.Holo;
using UnityEngine;
using Xunit;

namespace Tests.Run
{
    /// <summary>
    /// The Part 3 table's event machines under the special node handler (Tests.Holo.HoloTest gives
    /// the map, robot, text and flow): the overclock coils and slot, the recycle machine, the
    /// trade array, the item slot, the disk drive with the vessel bot and the gems drone, and the
    /// deck review's piles and vessel figurine. Each test starts from one event node in the start
    /// area.
    /// </summary>
    public abstract class Part3Events : HoloTest
    {
        /// <summary>
        /// Filled by BuildEvents during scene load and null before that. The tests reach every
        /// built part through these fields.
        /// </summary>
        protected SpecialNodeHandler Handler;
        protected CardPile DeckPile;
        protected SelectableCardArray CardArray;
        protected SelectCardFromDeckSlot Slot;
        /// <summary>
        /// A single card prefab shared by the card array, the trade sequencer and the side deck
        /// sequencer.
        /// </summary>
        protected GameObject CardPrefab;
        /// <summary>
        /// The face screen of P03ScreenInteractables. BuildEvents gives it only a collider, so
        /// ClickFace waits for a GenericMainInputInteractable to be added to it at run time.
        /// </summary>
        protected GameObject Face;
        protected RecycleMachine Recycler;
        protected TradeCardsSequencer Trade;
        protected SelectableItemSlot ItemSlot;
        protected EmptyVesselBot Vessel;
        /// <summary>
        /// Starts inactive. The deck review test reads which of its icon and gem children are
        /// active.
        /// </summary>
        protected GameObject Figurine;

        /// <summary>
        /// Waits until the array holds cards and its first card is enabled, then clicks the card
        /// whose Info.name matches. Only the first card's Enabled state is checked.
        /// </summary>
        protected void Pick(string card)
        {
            EngineHost.RunUntil(() => CardArray.GetComponentsInChildren<SelectableCard>().Length > 0 && CardArray.GetComponentInChildren<SelectableCard>().Enabled, 1200);
            Click(System.Array.Find(CardArray.GetComponentsInChildren<SelectableCard>(), c => c.Info.name == card));
        }

        protected void ClickFace()
        {
            EngineHost.RunUntil(() => Face.GetComponent<GenericMainInputInteractable>() != null && Face.GetComponent<Collider>().enabled, 1200);
            Click(Face.GetComponent<GenericMainInputInteractable>());
        }

        /// <summary>
        /// Registers StartingArea_2_0 with one HoloMapNode named Event, at position (0.5, 0.5),
        /// carrying the given node type. Then it loads the Part 3 scene with BuildEvents and clicks
        /// that node to start the event.
        /// </summary>
        protected void StartEvent(HoloMapNode.NodeDataType type)
        {
            RegisterArea("StartingArea_2_0", false, true, true, true, setup: (area, holo) => MakeNode<HoloMapNode>(area, "Event", new Vector2(0.5f, 0.5f), type));
            LoadPart3Scene(BuildEvents);
            Click(Areas.CurrentArea.transform.Find("Event").GetComponent<HoloMapNode>());
        }

        protected static T Add<T>(GameObject parent, string name) where T : Component
        {
            return Child(parent, name).AddComponent<T>();
        }

        /// <summary>
        /// The BoxCollider is added before the component, so the object gets a collider for clicks.
        /// </summary>
        protected static T Clickable<T>(GameObject parent, string name) where T : Component
        {
            GameObject obj = Child(parent, name);
            obj.AddComponent<BoxCollider>();
            return obj.AddComponent<T>();
        }

        /// <summary>
        /// Returns whether the flow is back on the map with the map fully unrolled within the frame
        /// budget. Tests assert on the result, so an event that stalls fails instead of passing.
        /// </summary>
        protected bool BackOnMap(int frames = 3000)
        {
            return EngineHost.RunUntil(() => Flow.CurrentGameState == GameState.Map && Map.FullyUnrolled, frames);
        }

        /// <summary>
        /// Builds a selectable card whose animation controller and stats layer get their fields set
        /// by name, using empty lists and fresh components. The Screen object is left inactive, and
        /// the card is then turned into a prefab.
        /// </summary>
        private GameObject MakeCardPrefab()
        {
            GameObject card = new GameObject("SelectableCard_Part3");
            card.AddComponent<BoxCollider>();
            SelectableCard selectable = card.AddComponent<SelectableCard>();
            GameObject animObj = Child(card, "Anim");
            DiskCardAnimationController anim = animObj.AddComponent<DiskCardAnimationController>();
            Set(anim, "anim", animObj.AddComponent<Animator>());
            Set(anim, "cardRenderer", Add<MeshRenderer>(animObj, "CardBase"));
            Set(anim, "cracks", new List<GameObject>());
            Set(anim, "holoPortraitParent", Child(animObj, "HoloPortrait").transform);
            Set(anim, "lightningParent", Child(animObj, "Lightning"));
            GameObject screenObj = Child(animObj, "Screen");
            DiskRenderStatsLayer screen = screenObj.AddComponent<DiskRenderStatsLayer>();
            Set(screen, "frontScreenRenderer", screenObj.AddComponent<MeshRenderer>());
            Set(screen, "gemSquares", new List<GameObject>());
            Set(screen, "gemRenderers", new List<Renderer>());
            Set(anim, "statsLayer", screen);
            screenObj.SetActive(false);
            Set(selectable, "animationParent", animObj.transform);
            return EngineHost.MakePrefab(card);
        }

        /// <summary>
        /// Builds one SpecialNodeHandler object and hangs each sequencer under it. DeckPile is
        /// shared by the overclock, recycle, trade, side deck and gem sequencers. CardArray is
        /// shared by the slot and by the recycle, trade, gem and review sequencers. The disk drive
        /// is shared by the side deck and gem sequencers. Each sequencer is handed to the handler
        /// by field name, except the deck review, which lives on its own object.
        /// </summary>
        protected void BuildEvents()
        {
            GameObject obj = new GameObject("SpecialNodeHandler");
            Handler = obj.AddComponent<SpecialNodeHandler>();
            DeckPile = BattleScene.MakePile("DeckPile", obj.transform, new Vector3(4f, 0f, -1f));
            CardPrefab = MakeCardPrefab();
            CardArray = Add<SelectableCardArray>(obj, "CardArray");
            Set(CardArray, "selectableCardPrefab", CardPrefab);
            Slot = Clickable<SelectCardFromDeckSlot>(obj, "Slot");
            Set(Slot, "cardSelector", CardArray);
            Set(Slot, "pile", DeckPile);
            // The slot's only highlight renderer is a MeshRenderer on the slot object itself.
            Set(Slot, "highlightRenderers", new List<Renderer> { Slot.gameObject.AddComponent<MeshRenderer>() });

            TableVisualEffectsManager tableFx = obj.AddComponent<TableVisualEffectsManager>();
            Set(tableFx, "table", Child(obj, "Table").transform);
            Set(tableFx, "dustParticles", Add<ParticleSystem>(obj, "Dust"));
            GameObject screens = new GameObject("P03ScreenInteractables");
            P03ScreenInteractables screen = screens.AddComponent<P03ScreenInteractables>();
            Face = Child(screens, "FaceScreen");
            Set(screen, "faceCollider", Face.AddComponent<BoxCollider>());
            // The six arrow buttons start inactive. Each is stored under a field name built from
            // the arrow name, so leftUpper becomes leftUpperArrowButton.
            foreach (string arrow in new[] { "left", "right", "leftUpper", "rightUpper", "leftLower", "rightLower" })
            {
                HighlightedInteractable button = Clickable<HighlightedInteractable>(screens, arrow);
                button.gameObject.SetActive(false);
                Set(screen, arrow + "ArrowButton", button);
            }

            OverclockCardSequencer overclock = Add<OverclockCardSequencer>(obj, "Overclock");
            Set(overclock, "deckPile", DeckPile);
            Set(overclock, "gamepadGrid", overclock.gameObject.AddComponent<GamepadGridControl>());
            Set(overclock, "cardTableAnim", overclock.gameObject.AddComponent<Animator>());
            Set(overclock, "selectionSlot", Slot);
            // Each side sets three fields; left, for example, gives leftCoil, leftCoilHead and
            // leftLightning.
            foreach (string side in new[] { "left", "right" })
            {
                Set(overclock, side + "Coil", Add<Animator>(overclock.gameObject, side + "Coil"));
                Set(overclock, side + "CoilHead", Add<MeshRenderer>(overclock.gameObject, side + "CoilHead"));
                Set(overclock, side + "Lightning", Child(overclock.gameObject, side + "Lightning"));
            }
            // The overclock sequencer picks through the same Slot the tests click, and the slot in
            // turn uses CardArray and DeckPile.
            Set(Handler, "overclockCardSequencer", overclock);

            RecycleCardSequencer recycle = Add<RecycleCardSequencer>(obj, "Recycle");
            Set(recycle, "cardArray", CardArray);
            Set(recycle, "deckPile", DeckPile);
            GameObject machineObj = Child(recycle.gameObject, "RecycleMachine");
            Recycler = machineObj.AddComponent<RecycleMachine>();
            Set(Recycler, "anim", machineObj.AddComponent<Animator>());
            Set(Recycler, "audioLoopSource", machineObj.AddComponent<AudioSource>());
            Set(Recycler, "screenInteractable", Clickable<GenericMainInputInteractable>(machineObj, "Screen"));
            Set(Recycler, "iconScreen", Child(machineObj, "Icon"));
            Set(Recycler, "iconRotation", Add<AutoRotate>(machineObj, "IconRotation"));
            Set(Recycler, "cardDisplayScreen", BuildFaceCard(machineObj));
            Set(Recycler, "currencyScreen", Child(machineObj, "Currency"));
            Set(Recycler, "currencyText", Add<TMPro.TextMeshPro>(machineObj, "CurrencyText"));
            // The coins spawn at the machine's own transform.
            Set(Recycler, "coinsSpawnMarker", machineObj.transform);
            Set(recycle, "recycleMachine", Recycler);
            // A bare GainHoloCoinAnim object is registered under that prefab path before any coins
            // are gained.
            Resources.Register("Prefabs/CardBattle/GainHoloCoinAnim", new GameObject("GainHoloCoinAnim"));
            Set(Handler, "recycleCardSequencer", recycle);

            Trade = Add<TradeCardsSequencer>(obj, "TradeCards");
            Set(Trade, "deckPile", DeckPile);
            Set(Trade, "selectableCardPrefab", CardPrefab);
            // The trade offers come from a Part3CardChoiceGenerator on the trade object, and they
            // use the shared card prefab.
            Set(Trade, "choiceGenerator", Trade.gameObject.AddComponent<Part3CardChoiceGenerator>());
            Set(Trade, "cardArray", CardArray);
            Set(Trade, "selectedCardPosMarker", Child(Trade.gameObject, "Taken").transform);
            Set(Handler, "tradeCardsSequencer", Trade);

            UnlockPart3ItemSequencer unlock = Add<UnlockPart3ItemSequencer>(obj, "UnlockItem");
            ItemSlot = Clickable<SelectableItemSlot>(unlock.gameObject, "Slot");
            Set(unlock, "slots", new List<SelectableItemSlot> { ItemSlot });
            Set(unlock, "slotsGamepadControl", unlock.gameObject.AddComponent<GamepadGridControl>());
            // The Battery prefab uses the base Item component and a Model child with an Animator,
            // the same shape as ItemsTests' item prefabs.
            GameObject battery = new GameObject("Battery");
            battery.AddComponent<Item>();
            Add<Animator>(battery, "Model");
            Resources.Register("Prefabs/Items/Battery", EngineHost.MakePrefab(battery));
            Set(Handler, "unlockItemSequencer", unlock);

            ModifySideDeckSequencer sideDeck = Add<ModifySideDeckSequencer>(obj, "ModifySideDeck");
            GameObject driveObj = Child(sideDeck.gameObject, "DiskDrive");
            DiskDrive drive = driveObj.AddComponent<DiskDrive>();
            Set(drive, "anim", driveObj.AddComponent<Animator>());
            Set(drive, "topSlotMarker", Child(driveObj, "TopSlot").transform);
            Set(drive, "bottomSlotMarker", Child(driveObj, "BottomSlot").transform);
            Set(drive, "audioSource", driveObj.AddComponent<AudioSource>());
            Set(sideDeck, "diskDrive", drive);
            Set(sideDeck, "deckPile", DeckPile);
            Set(sideDeck, "selectableCardPrefab", CardPrefab);
            // The three view and spawn markers are children named after their fields.
            foreach (string marker in new[] { "topViewMarker", "bottomViewMarker", "spawnCardMarker" })
            {
                Set(sideDeck, marker, Child(sideDeck.gameObject, marker).transform);
            }
            GameObject bot = Child(sideDeck.gameObject, "EmptyVessel");
            Vessel = bot.AddComponent<EmptyVesselBot>();
            Set(Vessel, "anim", Add<Animator>(bot, "Model"));
            // The bot's Model starts inactive. The side deck test waits for it to become active as
            // the sign that the bot has appeared.
            bot.transform.Find("Model").gameObject.SetActive(false);
            GameObject ui = Child(bot, "Interface");
            Set(Vessel, "interfaceParent", ui);
            HighlightedInteractable icon = Clickable<HighlightedInteractable>(ui, "Icon");
            // The icon gets a mesh filter and renderer on top of its collider and
            // HighlightedInteractable.
            icon.gameObject.AddComponent<MeshFilter>();
            icon.gameObject.AddComponent<MeshRenderer>();
            Set(Vessel, "iconButton", icon);
            Set(Vessel, "inspectIconInteractable", Clickable<GenericAltInputInteractable>(ui, "Inspect"));
            Set(Vessel, "leftArrowButton", Clickable<HighlightedInteractable>(ui, "Left"));
            Set(Vessel, "rightArrowButton", Clickable<HighlightedInteractable>(ui, "Right"));
            Set(sideDeck, "emptyVessel", Vessel);
            Set(Handler, "modifySideDeckSequencer", sideDeck);

            AttachGemSequencer gemify = Add<AttachGemSequencer>(obj, "AttachGem");
            // The gem sequencer reuses the side deck's disk drive object instead of building a
            // second one.
            Set(gemify, "diskDrive", drive);
            Set(gemify, "deckPile", DeckPile);
            Set(gemify, "cardArray", CardArray);
            Set(gemify, "selectedCardPositionMarker", Child(gemify.gameObject, "Position").transform);
            Set(gemify, "selectedCardExamineMarker", Child(gemify.gameObject, "Examine").transform);
            GameObject gemsDrone = Child(gemify.gameObject, "GemsDrone");
            GemsModule module = gemsDrone.AddComponent<GemsModule>();
            // Three gem renderers, in green, orange and blue order.
            Set(module, "gemRenderers", new List<Renderer> { Add<MeshRenderer>(gemsDrone, "Green"), Add<MeshRenderer>(gemsDrone, "Orange"), Add<MeshRenderer>(gemsDrone, "Blue") });
            Set(module, "defaultMat", new Material());
            Set(module, "whiteEmissionMat", new Material());
            Set(gemify, "gemsDrone", gemsDrone);
            Set(gemify, "gemsModule", module);
            Set(gemify, "droneAudio", gemsDrone.AddComponent<AudioSource>());
            // The drone starts inactive, like the figurine and the vessel model.
            gemsDrone.SetActive(false);
            Set(Handler, "attachGemSequencer", gemify);

            GameObject reviewObj = new GameObject("DeckReview");
            Part3DeckReviewSequencer review = reviewObj.AddComponent<Part3DeckReviewSequencer>();
            Set(review, "cardArray", CardArray);
            // The main pile sits at x -1 and the side pile at x +1, both under the review object.
            Set(review, "mainDeckPile", BattleScene.MakePile("MainPile", reviewObj.transform, new Vector3(-1f, 0f, 0f)));
            Set(review, "sideDeckPile", BattleScene.MakePile("SidePile", reviewObj.transform, new Vector3(1f, 0f, 0f)));
            Set(review, "mainDeckInteractable", Clickable<GenericMainInputInteractable>(reviewObj, "MainDeck"));
            Set(review, "sideDeckInteractable", Clickable<GenericMainInputInteractable>(reviewObj, "SideDeck"));
            Figurine = Child(reviewObj, "VesselFigurine");
            Figurine.SetActive(false);
            Part3VesselFigurine figurine = Figurine.AddComponent<Part3VesselFigurine>();
            // Two ability icon slots, and three gem objects in green, orange and blue order.
            // GemSideDeckTests reads which of them are active.
            Set(figurine, "abilityIcons", new List<MeshFilter> { Add<MeshFilter>(Figurine, "Icon0"), Add<MeshFilter>(Figurine, "Icon1") });
            Set(figurine, "gems", new List<GameObject> { Child(Figurine, "Green"), Child(Figurine, "Orange"), Child(Figurine, "Blue") });
            Set(review, "vesselFigurine", Figurine);
        }
    }

    /// <summary>
    /// Runs the overclock event in two ways. In one, the card picker is first opened and closed
    /// with nothing chosen; in the other it is not. Both must end with the same saved Sniper.
    /// </summary>
    public class OverclockTests : Part3Events
    {
        [Theory]
        [InlineData(false)]
        [InlineData(true)]
        public void TheOverclockedCardGainsOneAttackAndPermaDeathInTheSavedDeck(bool pickerClosedEmptyFirst)
        {
            StartEvent(HoloMapNode.NodeDataType.OverclockCard);
            // CursorSelectStarted being set is taken as the slot being ready to click.
            Assert.True(EngineHost.RunUntil(() => Slot.CursorSelectStarted != null, 1200));
            if (pickerClosedEmptyFirst)
            {
                // Looking back at the slots closes the picker with no card chosen.
                ProgressionData.SetMechanicLearned(MechanicsConcept.CardMerging);
                Click(Slot);
                Assert.True(EngineHost.RunUntil(() => CardArray.GetComponentsInChildren<SelectableCard>().Length > 0, 1200));
                // Switching to the CardMergeSlots view empties the card array, which the next wait
                // confirms.
                ViewManager.Instance.SwitchToView(View.CardMergeSlots);
                Assert.True(EngineHost.RunUntil(() => CardArray.GetComponentsInChildren<SelectableCard>().Length == 0, 1200));
            }
            Click(Slot);
            Pick("Sniper");
            // The face showing the overclock icon is the point at which ClickFace confirms the
            // overclock.
            Assert.True(EngineHost.RunUntil(() => P03.CurrentFace == P03AnimationController.Face.OverclockIcon, 1200));

            ClickFace();
            Assert.True(BackOnMap());

            CardInfo overclocked = Part3SaveData.Data.deck.Cards.Find(c => c.name == "Sniper");
            Assert.True(overclocked.HasAbility(Ability.PermaDeath));
            // The expected attack is the base card's Attack from CardLoader plus one.
            Assert.Equal(CardLoader.GetCardByName("Sniper").Attack + 1, overclocked.Attack);
            AssertNoEngineErrors();
        }
    }

    public class RecycleTests : Part3Events
    {
        [Fact]
        public void ARecycledCardLeavesTheDeckForFourCoinsPlusThreePerMod()
        {
            // Adds one modification to Shieldbot, so the recycle offer is 4 + 3 × 1 = 7. That
            // amount is shown as $7 and added to the coins.
            Part3SaveData.Data.deck.ModifyCard(Part3SaveData.Data.deck.Cards.Find(c => c.name == "Shieldbot"), new CardModificationInfo(1, 0));
            int coins = Part3SaveData.Data.currency;
            StartEvent(HoloMapNode.NodeDataType.RecycleCard);
            Pick("Shieldbot");
            GenericMainInputInteractable screen = Get<GenericMainInputInteractable>(Recycler, "screenInteractable");
            // The wait for the screen to be enabled also ensures the currency text has been set
            // before it is read.
            Assert.True(EngineHost.RunUntil(() => screen.Enabled, 1200));
            Assert.Equal("$7", Get<TMPro.TextMeshPro>(Recycler, "currencyText").text);
            Click(screen);
            Assert.True(BackOnMap());

            Assert.Equal(coins + 7, Part3SaveData.Data.currency);
            Assert.DoesNotContain(Part3SaveData.Data.deck.Cards, c => c.name == "Shieldbot");
            AssertNoEngineErrors();
        }
    }

    public class TradeCardsTests : Part3Events
    {
        [Fact]
        public void TakingAnOfferedCardGivesUpOneOfTheDeck()
        {
            StartEvent(HoloMapNode.NodeDataType.MoveAreaTrade);
            // Waits for three offered cards with the first one enabled. The middle card, at index
            // 1, is taken, and CloserBot from the deck is then given up.
            EngineHost.RunUntil(() => Trade.GetComponentsInChildren<SelectableCard>().Length == 3 && Trade.GetComponentInChildren<SelectableCard>().Enabled, 1200);
            SelectableCard taken = Trade.GetComponentsInChildren<SelectableCard>()[1];
            string name = taken.Info.name;
            Click(taken);
            Pick("CloserBot");
            Assert.True(BackOnMap());

            List<string> deck = Part3SaveData.Data.deck.Cards.ConvertAll(c => c.name);
            // The taken card is expected last, after the three deck cards left once CloserBot is
            // given up, in their saved order.
            Assert.Equal(new List<string> { "BatteryBot", "Shieldbot", "Sniper", name }, deck);
            AssertNoEngineErrors();
        }
    }

    public class UnlockItemTests : Part3Events
    {
        [Fact]
        public void TheShownItemIsTakenAndItsUnlockSaved()
        {
            StartEvent(HoloMapNode.NodeDataType.UnlockItemBattery);
            // The battery is shown in the slot while dialogue plays. AdvanceDialogue moves past
            // the dialogue before the test waits for the slot to become clickable.
            Assert.True(EngineHost.RunUntil(() => ItemSlot.Item != null && Text.Displaying, 1200));
            AdvanceDialogue();
            EngineHost.RunUntil(() => ItemSlot.Enabled, 600);
            Click(ItemSlot);
            Assert.True(BackOnMap());

            // Exactly one unlock, Battery, must be saved, and Battery must also be added to the
            // item list.
            Assert.Equal(new[] { Part3SaveData.ItemUnlock.Battery }, Part3SaveData.Data.unlockedItems);
            Assert.Contains("Battery", Part3SaveData.Data.items);
            AssertNoEngineErrors();
        }
    }

    public class ModifySideDeckTests : Part3Events
    {
        /// <summary>
        /// With no boss beaten the bot offers Reach and DeathShield (the right arrow shows the
        /// second); the conduit node gives its own sigil without a choice.
        /// </summary>
        [Theory]
        [InlineData(HoloMapNode.NodeDataType.ModifySideDeck, Ability.DeathShield)]
        [InlineData(HoloMapNode.NodeDataType.ModifySideDeckConduit, Ability.ConduitNull)]
        public void TheVesselsGainTheSigilTheBotGives(HoloMapNode.NodeDataType type, Ability sigil)
        {
            StartEvent(type);
            Transform ui = Vessel.transform.Find("Interface");
            Assert.True(EngineHost.RunUntil(() => Get<Animator>(Vessel, "anim").gameObject.activeSelf, 1200));
            // One second of frames lets the bot appear before its plug-in callback is invoked from
            // the test.
            EngineHost.RunSeconds(1f);
            // The bot's plug-in animation calls back at its keyframe.
            Vessel.OnPluggedInKeyframe();
            if (type == HoloMapNode.NodeDataType.ModifySideDeck)
            {
                Assert.True(EngineHost.RunUntil(() => ui.Find("Icon").GetComponent<HighlightedInteractable>().Enabled && ui.gameObject.activeSelf, 3000));
                Click(ui.Find("Right"));
                Click(ui.Find("Icon"));
            }
            // The test clicks through any remaining dialogue until the map is back.
            // sideDeckAbilities must then hold exactly the one sigil.
            Assert.True(TableScene.RunClickingThrough(() => Flow.CurrentGameState == GameState.Map && Map.FullyUnrolled));

            Assert.Equal(new[] { sigil }, Part3SaveData.Data.sideDeckAbilities);
            AssertNoEngineErrors();
        }
    }

    public class GemSideDeckTests : Part3Events
    {
        [Fact]
        public void InTheDeckReviewTheVesselPileShowsTheGemsAndAClickedGreenVesselTurnsOrange()
        {
            StoryEventsData.SetEventCompleted(StoryEvent.GemsModuleFetched);
            // Three green gems, three orange gems and no blue ones, plus one side deck sigil. The
            // figurine should reflect both.
            Part3SaveData.Data.deckGemsDistribution = new[] { 3, 3, 0 };
            Part3SaveData.Data.sideDeckAbilities.Add(Ability.Sharp);
            RegisterArea("StartingArea_2_0", false, true, true, true);
            LoadPart3Scene(BuildEvents);
            // Up to three taps of the up arrow, half a second apart. The loop stops as soon as the
            // deck review view is shown.
            for (int i = 0; i < 3 && Views.CurrentView != View.MapDeckReview; i++)
            {
                Input.TapKey(KeyCode.UpArrow);
                EngineHost.RunSeconds(0.5f);
            }
            GenericMainInputInteractable side = Figurine.transform.parent.Find("SideDeck").GetComponent<GenericMainInputInteractable>();
            Assert.True(EngineHost.RunUntil(() => side.Enabled, 1200));
            // With one sigil only the first icon is shown. With a blue count of zero, the blue gem
            // object stays hidden.
            Assert.Equal(new[] { true, false }, new[] { Figurine.transform.Find("Icon0").gameObject.activeSelf, Figurine.transform.Find("Icon1").gameObject.activeSelf });
            Assert.Equal(new[] { true, true, false }, new[] { Figurine.transform.Find("Green").gameObject.activeSelf, Figurine.transform.Find("Orange").gameObject.activeSelf, Figurine.transform.Find("Blue").gameObject.activeSelf });

            Click(side);
            Pick("EmptyVessel_GreenGem");
            // Turning one green vessel orange moves one count from green to orange, so 3,3,0
            // becomes 2,4,0.
            Assert.Equal(new[] { 2, 4, 0 }, Part3SaveData.Data.deckGemsDistribution);
            AssertNoEngineErrors();
        }
    }

    public class DiskDriveModTests : Part3Events
    {
        [Fact]
        public void LookingDownAtTheModEjectsTheCardAndAnotherIsPickedAndModded()
        {
            StartEvent(HoloMapNode.NodeDataType.AttachGem);
            Pick("Sniper");
            Assert.True(EngineHost.RunUntil(() => Face.GetComponent<GenericMainInputInteractable>() != null && Face.GetComponent<Collider>().enabled, 1200));
            // Holding the down arrow for three frames looks down at the mod. The test expects this
            // to eject Sniper and reopen the picker.
            Input.SetKey(KeyCode.DownArrow, true);
            EngineHost.RunFrames(3);
            Input.SetKey(KeyCode.DownArrow, false);
            Pick("Shieldbot");
            ClickFace();
            Assert.True(BackOnMap());

            // Only the second card picked is gemified; the ejected Sniper stays as it was.
            Assert.True(Part3SaveData.Data.deck.Cards.Find(c => c.name == "Shieldbot").Gemified);
            Assert.False(Part3SaveData.Data.deck.Cards.Find(c => c.name == "Sniper").Gemified);
            AssertNoEngineErrors();
        }
    }
}
