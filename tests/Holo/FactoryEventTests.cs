/*
 * Builds the table's event machinery by hand and plays three factory events end to end: gem
 * attachment, transformer creation and build-a-card. BuildEvents is passed to LoadPart3Scene. It
 * wires the special node handler, the shared card array and disk drive, each sequencer, the
 * recycle machine, the build-a-card screen and the robot's screen arrows, and keeps the pieces the
 * tests click in fields. Each test places one event node in the start area, clicks it, waits in
 * RunUntilChoosing for the deck to be laid out and picks a card by name. It then drives the
 * event's screens and waits for the map to unroll before checking the saved deck. The fields are
 * read only after LoadPart3Scene has run BuildEvents.
 */
using System.Collections.Generic;
using DiskCardGame;
using UnityEngine;
using Xunit;

namespace Tests.Holo
{
    public class FactoryEventTests : HoloTest
    {
        /// <summary>
        /// Set by BuildEvents, which hooks the three sequencers onto it by field name.
        /// </summary>
        private SpecialNodeHandler handler;
        /// <summary>
        /// Shared by both disk drive sequencers and the build-a-card sequencer; RunUntilChoosing
        /// and CardNamed read the cards laid out under it.
        /// </summary>
        private SelectableCardArray cardArray;
        /// <summary>
        /// Its collider starts disabled; the tests wait for a GenericMainInputInteractable to
        /// appear on it before clicking it to confirm a choice.
        /// </summary>
        private GameObject faceScreen;
        /// <summary>
        /// The robot-screen arrows the transformer test clicks to cycle through the offered beasts.
        /// </summary>
        private HighlightedInteractable leftArrow;
        private HighlightedInteractable rightArrow;

        /// <summary>
        /// A start area with one event node of the given type in its middle.
        /// </summary>
        private void StartAreaWithNode(HoloMapNode.NodeDataType type)
        {
            // The node is named Event and sits at the area's middle; each test finds it by that
            // name under the current area and clicks it.
            RegisterArea("StartingArea_2_0", false, true, true, true, setup: (area, holo) => MakeNode<HoloMapNode>(area, "Event", new Vector2(0.5f, 0.5f), type));
        }

        /// <summary>
        /// The table's event machinery under the special node handler: the deck pile, the card
        /// array, the disk drive with its two drones, and the clickable screen of the robot.
        /// </summary>
        private void BuildEvents()
        {
            GameObject obj = new GameObject("SpecialNodeHandler");
            handler = obj.AddComponent<SpecialNodeHandler>();
            // One deck pile is handed to both disk drive sequencers and to the build-a-card
            // sequencer.
            CardPile deckPile = Tests.Battle.BattleScene.MakePile("DeckPile", obj.transform, Vector3.zero);
            // The child must be named CardArray and exist before SetDriveParts runs, because that
            // helper looks it up by name under the sequencer's parent, which is this handler
            // object.
            cardArray = Child(obj, "CardArray").AddComponent<SelectableCardArray>();
            // MakeCardPrefab also registers the prefab under Prefabs/Cards/SelectableCard_Part3,
            // which BuildBuildACard later loads, so this call must come first.
            Set(cardArray, "selectableCardPrefab", MakeCardPrefab());

            // A single disk drive serves both the gem sequencer and the transformer sequencer.
            GameObject driveObj = Child(obj, "DiskDrive");
            DiskDrive drive = driveObj.AddComponent<DiskDrive>();
            Set(drive, "anim", driveObj.AddComponent<Animator>());
            Set(drive, "topSlotMarker", Child(driveObj, "TopSlot").transform);
            Set(drive, "bottomSlotMarker", Child(driveObj, "BottomSlot").transform);
            Set(drive, "audioSource", driveObj.AddComponent<AudioSource>());

            GameObject gemObj = Child(obj, "AttachGem");
            AttachGemSequencer gemify = gemObj.AddComponent<AttachGemSequencer>();
            SetDriveParts(gemify, gemObj, drive, deckPile);
            GameObject gemsDrone = Child(gemObj, "GemsDrone");
            GemsModule module = gemsDrone.AddComponent<GemsModule>();
            // One renderer for each gem colour: green, orange and blue.
            Set(module, "gemRenderers", new List<Renderer> { Child(gemsDrone, "Green").AddComponent<MeshRenderer>(), Child(gemsDrone, "Orange").AddComponent<MeshRenderer>(), Child(gemsDrone, "Blue").AddComponent<MeshRenderer>() });
            Set(module, "defaultMat", new Material());
            Set(module, "whiteEmissionMat", new Material());
            Set(gemify, "gemsDrone", gemsDrone);
            Set(gemify, "gemsModule", module);
            Set(gemify, "droneAudio", gemsDrone.AddComponent<AudioSource>());
            gemsDrone.SetActive(false);
            Set(handler, "attachGemSequencer", gemify);

            GameObject transformerObj = Child(obj, "CreateTransformer");
            CreateTransformerSequencer transformer = transformerObj.AddComponent<CreateTransformerSequencer>();
            SetDriveParts(transformer, transformerObj, drive, deckPile);
            GameObject cage = Child(transformerObj, "CageDrone");
            Set(transformer, "cageDrone", cage);
            Set(transformer, "beastsAudio", cage.AddComponent<AudioSource>());
            Set(transformer, "droneAudio", Child(cage, "Drone").AddComponent<AudioSource>());
            Set(transformer, "cageEyes", new List<GameObject> { Child(cage, "Eyes") });
            // The transformer test expects its right, left, left clicks to end on Grizzly, the
            // last entry, so this order matters; the decal list below has one sprite per beast.
            Set(transformer, "beastCards", new List<CardInfo> { CardLoader.GetCardByName("Wolf"), CardLoader.GetCardByName("Bat"), CardLoader.GetCardByName("Grizzly") });
            Set(transformer, "beastDecals", new List<Sprite> { new Sprite(), new Sprite(), new Sprite() });
            cage.SetActive(false);
            Set(handler, "createTransformerSequencer", transformer);

            // Called after cardArray and the card prefab exist, since the build-a-card sequencer
            // reads both.
            BuildBuildACard(obj, deckPile);

            // The robot's screen controls live on a root object of their own rather than under the
            // handler.
            GameObject screens = new GameObject("P03ScreenInteractables");
            P03ScreenInteractables screen = screens.AddComponent<P03ScreenInteractables>();
            faceScreen = Child(screens, "FaceScreen");
            BoxCollider faceCollider = faceScreen.AddComponent<BoxCollider>();
            faceCollider.enabled = false;
            Set(screen, "faceCollider", faceCollider);
            leftArrow = MakeArrow(screens, "leftArrowButton", screen);
            rightArrow = MakeArrow(screens, "rightArrowButton", screen);
            // The four corner arrows are wired into the screen as well, but no test keeps a
            // reference to them.
            foreach (string arrow in new[] { "leftUpperArrowButton", "rightUpperArrowButton", "leftLowerArrowButton", "rightLowerArrowButton" })
            {
                MakeArrow(screens, arrow, screen);
            }
        }

        /// <summary>
        /// Filled by BuildBuildACard; the build-a-card test reads their fields and clicks their
        /// buttons.
        /// </summary>
        private BuildACardScreen screen;
        private RecycleMachine recycler;

        /// <summary>
        /// The recycle machine and the build-a-card screen with its stages: cost, stats, two
        /// sigil buttons, portrait, name and confirm; and the scanner's screen.
        /// </summary>
        private void BuildBuildACard(GameObject handlerObj, CardPile deckPile)
        {
            GameObject obj = Child(handlerObj, "BuildACard");
            BuildACardSequencer builder = obj.AddComponent<BuildACardSequencer>();
            Set(builder, "cardArray", cardArray);
            Set(builder, "deckPile", deckPile);
            // Values are counted in stat points; the test reads them back as text such as 1 SP and
            // 3 SP.
            Set(builder, "cardValueMode", RecycleCardSequencer.CardValueMode.StatPoints);
            // Loads the prefab that MakeCardPrefab registered under this path.
            Set(builder, "selectableCardPrefab", Resources.Load<GameObject>("Prefabs/Cards/SelectableCard_Part3"));
            Set(builder, "cardExamineMarker", Child(obj, "Examine").transform);
            Set(handler, "buildACardSequencer", builder);

            GameObject machineObj = Child(obj, "RecycleMachine");
            recycler = machineObj.AddComponent<RecycleMachine>();
            Set(recycler, "anim", machineObj.AddComponent<Animator>());
            Set(recycler, "audioLoopSource", machineObj.AddComponent<AudioSource>());
            // The test waits until this button is enabled, then clicks it to recycle the chosen
            // card.
            Set(recycler, "screenInteractable", Button(machineObj, "Screen"));
            Set(recycler, "iconScreen", Child(machineObj, "Icon"));
            Set(recycler, "iconRotation", Child(machineObj, "IconRotation").AddComponent<AutoRotate>());
            Set(recycler, "cardDisplayScreen", BuildFaceCard(machineObj));
            Set(recycler, "currencyScreen", Child(machineObj, "Currency"));
            Set(recycler, "currencyText", Child(machineObj, "CurrencyText").AddComponent<TMPro.TextMeshPro>());
            Set(recycler, "coinsSpawnMarker", machineObj.transform);
            Set(builder, "recycleMachine", recycler);
            machineObj.SetActive(false);

            GameObject screenObj = Child(obj, "Screen");
            screen = screenObj.AddComponent<BuildACardScreen>();
            Set(screen, "anim", screenObj.AddComponent<Animator>());
            // Passing null builds these arrows without wiring them into the robot's screen; they
            // are set on the build-a-card screen instead.
            Set(screen, "leftArrow", MakeArrow(screenObj, "leftArrow", null));
            Set(screen, "rightArrow", MakeArrow(screenObj, "rightArrow", null));
            Set(screen, "cardDisplayer", BuildFaceCard(screenObj));
            Set(screen, "statPointsText", Child(screenObj, "SP").AddComponent<TMPro.TextMeshPro>());
            List<GameObject> stages = new List<GameObject>();
            List<GameObject> stageSprites = new List<GameObject>();
            // Seven stages, 0 to 6: the test uses 1 for energy, 2 for attack and health, 3 for
            // sigils, 4 for portraits and 5 for names, and stage 6's sprites hold the confirm
            // title and the in-card portrait.
            for (int i = 0; i < 7; i++)
            {
                stages.Add(Child(screenObj, "Stage" + i));
                stageSprites.Add(Child(screenObj, "StageSprites" + i));
            }
            Set(screen, "stageInteractableParents", stages);
            Set(screen, "stageSpriteParents", stageSprites);
            // Each UpDown takes a start, a minimum and a maximum: energy runs 1 to 6 from 1,
            // attack 0 to 5 from 0 and health 1 to 5 from 1, none of them wrapping.
            Set(screen, "energyButtons", UpDown(stages[1], "Energy", 1, 1, 6));
            Set(screen, "energyRenderers", new List<SpriteRenderer> { Child(stages[1], "Cell").AddComponent<SpriteRenderer>() });
            Set(screen, "attackButtons", UpDown(stages[2], "Attack", 0, 0, 5));
            Set(screen, "healthButtons", UpDown(stages[2], "Health", 1, 1, 5));
            Set(screen, "attackText", Child(stages[2], "AttackText").AddComponent<TMPro.TextMeshPro>());
            Set(screen, "healthText", Child(stages[2], "HealthText").AddComponent<TMPro.TextMeshPro>());
            List<AbilityScreenButton> abilities = new List<AbilityScreenButton>();
            // Two sigil slots, each with its own Up and Down buttons; the test raises and then
            // lowers Ability0.
            for (int i = 0; i < 2; i++)
            {
                GameObject abilityObj = Child(stages[3], "Ability" + i);
                AbilityScreenButton ability = abilityObj.AddComponent<AbilityScreenButton>();
                Set(ability, "upButton", Button(abilityObj, "Up"));
                Set(ability, "downButton", Button(abilityObj, "Down"));
                Set(ability, "iconRenderer", abilityObj.AddComponent<MeshRenderer>());
                abilities.Add(ability);
            }
            Set(screen, "abilityButtons", abilities);
            Set(screen, "portraitLarge", Portrait(stages[4], "PortraitLarge"));
            Set(screen, "portraitInCard", Portrait(stageSprites[6], "PortraitInCard"));
            List<UpDownScreenButtons> portraitButtons = new List<UpDownScreenButtons>();
            List<UpDownScreenButtons> nameButtons = new List<UpDownScreenButtons>();
            List<TMPro.TextMeshPro> nameTexts = new List<TMPro.TextMeshPro>();
            // Three parts each for portrait and name, ranging from 0 to the option count minus
            // one, with wrapValue set.
            for (int i = 0; i < 3; i++)
            {
                portraitButtons.Add(UpDown(stages[4], "Portrait" + i, 0, 0, BuildACardInfo.NUM_PORTRAIT_OPTIONS - 1, true));
                nameButtons.Add(UpDown(stages[5], "Name" + i, 0, 0, BuildACardInfo.NUM_NAME_OPTIONS - 1, true));
                nameTexts.Add(Child(stages[5], "NameText" + i).AddComponent<TMPro.TextMeshPro>());
            }
            Set(screen, "portraitButtons", portraitButtons);
            Set(screen, "nameButtons", nameButtons);
            Set(screen, "nameTexts", nameTexts);
            Set(screen, "confirmButton", Button(screenObj, "Confirm"));
            Set(screen, "confirmText", Child(screenObj, "ConfirmText").AddComponent<TMPro.TextMeshPro>());
            Set(screen, "confirmFrame", Child(screenObj, "ConfirmFrame").AddComponent<SpriteRenderer>());
            Set(screen, "confirmScreenTitle", Child(stageSprites[6], "Title").AddComponent<TMPro.TextMeshPro>());
            Set(builder, "screen", screen);

            // The scanner's screen sits on its own root object, with its text on the same object.
            GameObject scannerScreen = new GameObject("FactoryScannerScreen");
            Set(scannerScreen.AddComponent<FactoryScannerScreen>(), "screenText", scannerScreen.AddComponent<TMPro.TextMeshPro>());
        }

        /// <summary>
        /// Adds a BoxCollider next to the interactable, the same pairing the arrows and the card
        /// prefab get; the child name becomes part of the paths ScreenButton finds.
        /// </summary>
        private static GenericMainInputInteractable Button(GameObject parent, string name)
        {
            GameObject buttonObj = Child(parent, name);
            buttonObj.AddComponent<BoxCollider>();
            return buttonObj.AddComponent<GenericMainInputInteractable>();
        }

        /// <summary>
        /// The buttons sit in children named Up and Down, so a path such as Stage2/Attack/Up
        /// reaches the attack's up button; wrap defaults to false.
        /// </summary>
        private static UpDownScreenButtons UpDown(GameObject parent, string name, int start, int min, int max, bool wrap = false)
        {
            GameObject obj = Child(parent, name);
            UpDownScreenButtons buttons = obj.AddComponent<UpDownScreenButtons>();
            Set(buttons, "startValue", start);
            Set(buttons, "minValue", min);
            Set(buttons, "maxValue", max);
            Set(buttons, "wrapValue", wrap);
            Set(buttons, "upButton", Button(obj, "Up"));
            Set(buttons, "downButton", Button(obj, "Down"));
            Set(buttons, "upSprite", Child(obj, "UpSprite").AddComponent<SpriteRenderer>());
            Set(buttons, "downSprite", Child(obj, "DownSprite").AddComponent<SpriteRenderer>());
            return buttons;
        }

        /// <summary>
        /// One portrait built from three sprite layers: top, face and bottom.
        /// </summary>
        private static BuildACardPortrait Portrait(GameObject parent, string name)
        {
            GameObject obj = Child(parent, name);
            BuildACardPortrait portrait = obj.AddComponent<BuildACardPortrait>();
            Set(portrait, "top", Child(obj, "Top").AddComponent<SpriteRenderer>());
            Set(portrait, "face", Child(obj, "Face").AddComponent<SpriteRenderer>());
            Set(portrait, "bottom", Child(obj, "Bottom").AddComponent<SpriteRenderer>());
            return portrait;
        }

        /// <summary>
        /// The field name doubles as the child's name and, when a screen is given, as the
        /// P03ScreenInteractables field the arrow is set on. Arrows start inactive, and the tests
        /// take activeSelf as the sign that the event has shown them.
        /// </summary>
        private static HighlightedInteractable MakeArrow(GameObject parent, string field, P03ScreenInteractables screen)
        {
            GameObject arrowObj = Child(parent, field);
            arrowObj.AddComponent<BoxCollider>();
            HighlightedInteractable arrow = arrowObj.AddComponent<HighlightedInteractable>();
            Set(arrow, "highlightRenderers", new List<Renderer> { arrowObj.AddComponent<MeshRenderer>() });
            arrowObj.SetActive(false);
            if (screen != null)
            {
                Set(screen, field, arrow);
            }
            return arrow;
        }

        /// <summary>
        /// obj must have a parent holding a child named CardArray with a SelectableCardArray;
        /// otherwise Find returns null and the GetComponent call throws. Both markers are created
        /// fresh under obj.
        /// </summary>
        private static void SetDriveParts(DiskDriveModSequencer sequencer, GameObject obj, DiskDrive drive, CardPile deckPile)
        {
            Set(sequencer, "diskDrive", drive);
            Set(sequencer, "deckPile", deckPile);
            Set(sequencer, "cardArray", obj.transform.parent.Find("CardArray").GetComponent<SelectableCardArray>());
            Set(sequencer, "selectedCardPositionMarker", Child(obj, "SelectedCardPosition").transform);
            Set(sequencer, "selectedCardExamineMarker", Child(obj, "SelectedCardExamine").transform);
        }

        /// <summary>
        /// Builds the part-three selectable card by hand and registers it in Resources, returning
        /// the same object so it can also be set as the card array's prefab.
        /// </summary>
        private static GameObject MakeCardPrefab()
        {
            GameObject card = new GameObject("SelectableCard_Part3");
            card.AddComponent<BoxCollider>();
            SelectableCard selectable = card.AddComponent<SelectableCard>();
            GameObject animObj = Child(card, "Anim");
            DiskCardAnimationController anim = animObj.AddComponent<DiskCardAnimationController>();
            Set(anim, "anim", animObj.AddComponent<Animator>());
            Set(anim, "cardRenderer", Child(animObj, "CardBase").AddComponent<MeshRenderer>());
            Set(anim, "cracks", new List<GameObject>());
            Set(anim, "holoPortraitParent", Child(animObj, "HoloPortrait").transform);
            GameObject screenObj = Child(animObj, "Screen");
            DiskRenderStatsLayer screen = screenObj.AddComponent<DiskRenderStatsLayer>();
            Set(screen, "frontScreenRenderer", screenObj.AddComponent<MeshRenderer>());
            Set(screen, "gemSquares", new List<GameObject> { Child(screenObj, "GemSquare") });
            Set(screen, "gemRenderers", new List<Renderer>());
            Set(anim, "statsLayer", screen);
            // The screen is not drawn here (no card render camera), so its layer stays switched off.
            screenObj.SetActive(false);
            Set(selectable, "animationParent", animObj.transform);
            Resources.Register("Prefabs/Cards/SelectableCard_Part3", card);
            return card;
        }

        /// <summary>
        /// Waits until the card array holds one SelectableCard per deck card and the first of them
        /// is enabled, so the cards are laid out and can be picked. The result of the wait is not
        /// asserted, but engine errors are.
        /// </summary>
        private void RunUntilChoosing()
        {
            EngineHost.RunUntil(() => cardArray.GetComponentsInChildren<SelectableCard>().Length == Part3SaveData.Data.deck.Cards.Count && cardArray.GetComponentInChildren<SelectableCard>().Enabled, 1200);
            AssertNoEngineErrors();
        }

        /// <summary>
        /// Returns the first laid-out card whose info has this name, or null when none does.
        /// </summary>
        private SelectableCard CardNamed(string name)
        {
            return System.Array.Find(cardArray.GetComponentsInChildren<SelectableCard>(), c => c.Info.name == name);
        }

        [Fact]
        public void GemifyPreviewsTheBonusStatsAndTheFirstGemifiedCardIsRiggedIntoDraws()
        {
            StartAreaWithNode(HoloMapNode.NodeDataType.AttachGem);
            LoadPart3Scene(BuildEvents);

            Click(Areas.CurrentArea.transform.Find("Event").GetComponent<HoloMapNode>());
            RunUntilChoosing();
            // Sniper is the card to gemify; the next wait keys on the face screen becoming
            // clickable.
            Click(CardNamed("Sniper"));
            Assert.True(EngineHost.RunUntil(() => faceScreen.GetComponent<GenericMainInputInteractable>() != null, 1200));
            Assert.Equal(P03AnimationController.Face.GemifyIcons, P03.CurrentFace);

            Click(faceScreen.GetComponent<GenericMainInputInteractable>());
            // The true argument lets the search reach the displayer while it is inactive.
            P03FaceCardDisplayer preview = FaceObjects.transform.Find("GemifyDetails").GetComponentInChildren<P03FaceCardDisplayer>(true);
            CardInfo sniper = CardLoader.GetCardByName("Sniper");
            // The preview shows the stats after the gem: attack one higher and health two higher
            // than the base Sniper card.
            Assert.Equal((sniper.Attack + 1).ToString(), Get<TMPro.TextMeshPro>(preview, "attackText").text);
            Assert.Equal((sniper.Health + 2).ToString(), Get<TMPro.TextMeshPro>(preview, "healthText").text);
            // The event is over once the flow is back on the map and the map has fully unrolled;
            // this wait gets a larger limit than the earlier ones.
            Assert.True(EngineHost.RunUntil(() => Flow.CurrentGameState == GameState.Map && Map.FullyUnrolled, 3000));

            CardInfo gemified = Part3SaveData.Data.deck.Cards.Find(c => c.name == "Sniper");
            Assert.True(gemified.Gemified);
            // The gemified card is rigged into draws, and the attach-gem mechanic is marked as
            // learned.
            Assert.Contains("Sniper", Part3SaveData.Data.riggedDraws);
            Assert.True(ProgressionData.LearnedMechanic(MechanicsConcept.Part3AttachGem));
            AssertNoEngineErrors();
        }

        [Fact]
        public void TheTransformerOffersThreeBeastsWithTheBotsStatsAndSavesTheChosenOne()
        {
            StartAreaWithNode(HoloMapNode.NodeDataType.CreateTransformer);
            LoadPart3Scene(BuildEvents);

            Click(Areas.CurrentArea.transform.Find("Event").GetComponent<HoloMapNode>());
            RunUntilChoosing();
            Click(CardNamed("CloserBot"));
            // The right arrow turning active marks the beast choice as open.
            Assert.True(EngineHost.RunUntil(() => rightArrow.gameObject.activeSelf, 1200));
            P03FaceCardDisplayer beast = FaceObjects.transform.Find("BeastCard").GetComponentInChildren<P03FaceCardDisplayer>(true);
            CardInfo bot = CardLoader.GetCardByName("CloserBot");
            // The beast preview carries CloserBot's own attack and health rather than the beast's.
            Assert.Equal(bot.Attack.ToString(), Get<TMPro.TextMeshPro>(beast, "attackText").text);
            Assert.Equal(bot.Health.ToString(), Get<TMPro.TextMeshPro>(beast, "healthText").text);

            // The right, left, left clicks are expected to end on Grizzly, the last beast offered,
            // as checked below.
            Click(rightArrow);
            Click(leftArrow);
            Click(leftArrow);
            Click(faceScreen.GetComponent<GenericMainInputInteractable>());
            Assert.True(EngineHost.RunUntil(() => Flow.CurrentGameState == GameState.Map && Map.FullyUnrolled, 3000));

            CardInfo transformer = Part3SaveData.Data.deck.Cards.Find(c => c.name == "CloserBot");
            Assert.True(transformer.HasAbility(Ability.Transformer));
            // The chosen beast is stored in the mod whose transformerBeastCardId is set.
            Assert.Equal("Grizzly", transformer.Mods.Find(m => m.transformerBeastCardId != null).transformerBeastCardId);
            AssertNoEngineErrors();
        }
    
        /// <summary>
        /// path is relative to the screen object; for example Stage3/Ability0/Down is the down
        /// button of the first sigil slot.
        /// </summary>
        private GenericMainInputInteractable ScreenButton(string path)
        {
            return screen.transform.Find(path).GetComponent<GenericMainInputInteractable>();
        }

        /// <summary>
        /// Each click is followed by 0.3 seconds of engine time, so the screen has reacted before
        /// the next assertion.
        /// </summary>
        private void ClickScreen(Component button)
        {
            Click(button);
            EngineHost.RunSeconds(0.3f);
        }

        [Fact]
        public void BuildACardRecyclesACardForPointsAndScansTheBuiltCardIntoTheDeck()
        {
            StartAreaWithNode(HoloMapNode.NodeDataType.BuildACard);
            LoadPart3Scene(BuildEvents);

            Click(Areas.CurrentArea.transform.Find("Event").GetComponent<HoloMapNode>());
            RunUntilChoosing();
            Click(CardNamed("Shieldbot"));
            // The test waits for the recycle screen to become enabled; the currency text then
            // shows Shieldbot's value, 1 SP.
            GenericMainInputInteractable recycleScreen = Get<GenericMainInputInteractable>(recycler, "screenInteractable");
            Assert.True(EngineHost.RunUntil(() => recycleScreen.Enabled, 1200));
            Assert.Equal("1 SP", Get<TMPro.TextMeshPro>(recycler, "currencyText").text);
            Click(recycleScreen);
            // Recycling starts dialogue; the wait ends once an event is playing or the text object
            // is visible, and AdvanceDialogue then moves past it.
            Assert.True(EngineHost.RunUntil(() => Text.PlayingEvent || Get<UnityEngine.UI.Text>(Text, "textMesh").gameObject.activeSelf, 1200));
            AdvanceDialogue();
            HighlightedInteractable right = Get<HighlightedInteractable>(screen, "rightArrow");
            Assert.True(EngineHost.RunUntil(() => right.gameObject.activeSelf, 1200));
            Assert.False(Get<GenericMainInputInteractable>(screen, "confirmButton").gameObject.activeSelf);
            TMPro.TextMeshPro sp = Get<TMPro.TextMeshPro>(screen, "statPointsText");
            // The screen opens at 3 SP with the confirm button hidden.
            Assert.Equal("3 SP", sp.text);

            // Worked costs: energy from 1 to 2 adds a point (3 to 4 SP), two attack raises from 0
            // take 4 (4 to 0 SP), and a sigil takes 2 (0 to -2 SP).
            ClickScreen(ScreenButton("Stage1/Energy/Up"));
            Assert.Equal("4 SP", sp.text);
            ClickScreen(right);
            ClickScreen(ScreenButton("Stage2/Attack/Up"));
            ClickScreen(ScreenButton("Stage2/Attack/Up"));
            Assert.Equal("0 SP", sp.text);
            ClickScreen(right);
            // At exactly 0 SP the next arrow still shows.
            Assert.True(right.gameObject.activeSelf);
            ClickScreen(ScreenButton("Stage3/Ability0/Up"));
            Assert.Equal("-2 SP", sp.text);
            // Below zero the right arrow hides, so the build cannot move on; lowering the sigil
            // again brings the arrow back.
            Assert.False(right.gameObject.activeSelf);
            ClickScreen(ScreenButton("Stage3/Ability0/Down"));
            Assert.True(right.gameObject.activeSelf);
            // Two more steps pass the portrait stage unchanged and reach the name stage.
            ClickScreen(right);
            ClickScreen(right);
            // Seven Up steps on the third name part, with the other two parts left at their start
            // values, give BIG FATBOT.
            for (int i = 0; i < 7; i++)
            {
                ClickScreen(ScreenButton("Stage5/Name2/Up"));
            }
            ClickScreen(right);
            Assert.Equal("\"BIG FATBOT\"", Get<TMPro.TextMeshPro>(screen, "confirmScreenTitle").text);
            ClickScreen(ScreenButton("Confirm"));
            Assert.True(EngineHost.RunUntil(() => Flow.CurrentGameState == GameState.Map && Map.FullyUnrolled, 6000));

            // The built card keeps the base name !BUILDACARD_BASE and carries the chosen name and
            // stats: attack 2 from two raises, and energy cost 2 from one raise above the start of
            // 1.
            CardInfo built = Part3SaveData.Data.deck.Cards.Find(c => c.name == "!BUILDACARD_BASE");
            Assert.Equal("BIG FATBOT", built.DisplayedNameEnglish);
            Assert.Equal(2, built.Attack);
            Assert.Equal(2, built.EnergyCost);
            // The recycled Shieldbot is gone from the deck.
            Assert.DoesNotContain(Part3SaveData.Data.deck.Cards, c => c.name == "Shieldbot");
            Assert.Contains("!BUILDACARD_BASE", Part3SaveData.Data.riggedDraws);
            AssertNoEngineErrors();
        }
    }
}
