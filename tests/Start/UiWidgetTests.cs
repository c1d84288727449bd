/*
 * Tests table widgets and the 2D interaction cursor. Each widget is built inside EngineHost.Build,
 * and input is driven through StartScene.Click, Input key states and Physics2D.PointerHit2D while
 * frames or seconds are advanced. The Cursor helper creates the tagged main camera, the cursor and
 * a gamepad handler that most tests start from. Button makes a 2D collider carrying a generic
 * interactable, used both as a screen button and as a cursor target. Every test ends by checking
 * that the engine logged no errors.
 */
using System.Collections.Generic;
using DiskCardGame;
using DiskCardGame.CompositeRules;
using GBC;
using TMPro;
using UnityEngine;
using Xunit;

namespace Tests.Start
{
    /// <summary>
    /// Table widgets and the cursor: rule paintings orbiting the table, the up/down screen buttons, the orbit of a
    /// selected slottable piece, and hover, click, alt-click and drag through the interaction cursor.
    /// </summary>
    public class UiWidgetTests : EngineTest
    {
        /// <summary>
        /// Tagging the camera MainCamera makes it the scene's main camera before it is handed to
        /// BuildCursor. The cursor is returned so tests can read its cursor type and hint.
        /// </summary>
        private static InteractionCursor2D Cursor()
        {
            InteractionCursor2D cursor = null;
            EngineHost.Build(() =>
            {
                GameObject cam = new GameObject("Camera");
                cam.tag = "MainCamera";
                cursor = StartScene.BuildCursor(cam.AddComponent<Camera>());
                new GameObject("GamepadInput").AddComponent<GamepadInputHandler>();
            });
            return cursor;
        }

        [Fact]
        public void RulePaintingsAppearOnTheirMarkersAndOrbitTheTable()
        {
            Cursor();
            RulePaintingManager paintings = null;
            Transform orbit = null;
            List<Transform> markers = new List<Transform>();
            EngineHost.Build(() =>
            {
                GameObject painting = new GameObject("RulesPainting");
                Set(painting.AddComponent<RulePainting>(), "paintingRenderer", painting.AddComponent<MeshRenderer>());
                // The painting object is registered as a prefab under this resource path, so a
                // Resources lookup by that path finds it.
                Resources.Register("Prefabs/Environment/TableEffects/RulesPainting", EngineHost.MakePrefab(painting));

                GameObject renderCam = new GameObject("RenderCamera");
                renderCam.AddComponent<Camera>();
                CompositeRuleDisplayer displayer = renderCam.AddComponent<CompositeRuleDisplayer>();
                // Each of the five displayer text fields gets its own child TextMeshPro. After
                // spawning, triggerText is read back to check the rule's wording.
                foreach (string field in new[] { "triggerPrefixText", "triggerText", "triggerShadowText", "effectText", "effectShadowText" })
                {
                    GameObject text = new GameObject(field);
                    text.transform.SetParent(renderCam.transform);
                    Set(displayer, field, text.AddComponent<TextMeshPro>());
                }
                Set(displayer, "topHalfColoredSprites", new List<SpriteRenderer>());
                Set(displayer, "bottomHalfColoredSprites", new List<SpriteRenderer>());
                GameObject cancel = new GameObject("CancelX");
                cancel.transform.SetParent(renderCam.transform);
                cancel.SetActive(false);
                // The render camera and its cancel mark start inactive. Later, CancelX is expected
                // to be active once the latest painting is marked cancelled.
                renderCam.SetActive(false);

                paintings = new GameObject("RulePaintings").AddComponent<RulePaintingManager>();
                orbit = new GameObject("Orbit").transform;
                orbit.SetParent(paintings.transform);
                // Three placement markers sit under the orbit parent. The first painting is
                // expected on markers[0], and with only one painting spawned CreatedMaxRules stays
                // false.
                for (int i = 0; i < 3; i++)
                {
                    Transform marker = new GameObject("Marker" + i).transform;
                    marker.SetParent(orbit);
                    markers.Add(marker);
                }
                Set(paintings, "orbitParent", orbit);
                Set(paintings, "placementMarkers", markers);
                Set(paintings, "renderCameraObject", renderCam);
                Set(paintings, "baseRenderTexture", new RenderTexture(64, 64, 0));
            });
            EngineHost.RunFrame();

            CompositeBattleRule rule = new CompositeBattleRule { trigger = Trigger.Upkeep, effect = CompositeRuleEffect.AllEffects[0] };
            // SpawnPainting is a coroutine, so it is started on the manager and given one frame to
            // run.
            paintings.StartCoroutine(paintings.SpawnPainting(rule));
            EngineHost.RunFrame();

            Assert.Same(markers[0], rule.painting.parent);
            Assert.NotNull(rule.painting.GetComponent<MeshRenderer>().material.mainTexture);
            CompositeRuleDisplayer shown = paintings.GetComponentInChildren<CompositeRuleDisplayer>();
            // The Upkeep trigger is expected to render as "YOUR TURN STARTS" in the displayer
            // found under the manager.
            Assert.Equal("YOUR TURN STARTS", Get<TextMeshPro>(shown, "triggerText").text);
            Vector3 before = markers[0].localPosition;
            // The marker is sampled at 0, 0.5 and 1.1 seconds, and again 2 seconds later. It must
            // move between the first pair and between the last pair, so it keeps orbiting after
            // placement.
            EngineHost.RunSeconds(0.5f);
            Vector3 paused = markers[0].localPosition;
            EngineHost.RunSeconds(0.6f);
            Assert.NotEqual(before, paused);
            Vector3 settled = markers[0].localPosition;
            EngineHost.RunSeconds(2f);
            Assert.NotEqual(settled, markers[0].localPosition);

            paintings.ShowMostRecentPaintingCancelled();
            Assert.True(shown.transform.Find("CancelX").gameObject.activeSelf);
            // Hiding the paintings must bring the orbit parent to a local height of 7 within 0.4
            // seconds, checked to three decimals.
            paintings.SetPaintingsShown(false);
            EngineHost.RunSeconds(0.4f);
            Assert.Equal(7f, orbit.localPosition.y, 3);
            Assert.False(paintings.CreatedMaxRules);
            AssertNoEngineErrors();
        }

        /// <summary>
        /// The value starts at 2, with a range of 0 to 3. Without wrap, three ups give 3, 3, 3 and
        /// a down from 0 stays 0. With wrap, they give 3, 0, 1 and a down from 0 goes to 3. Both
        /// rows expect five reports (three ups, SetValue(0) and one down), so clicks held at a
        /// limit are reported too.
        /// </summary>
        [Theory]
        [InlineData(false, 3, 3, 0)]
        [InlineData(true, 0, 1, 3)]
        public void UpDownButtonsStepTheValueAndStopOrWrapAtTheEnds(bool wrap, int afterTwoUps, int afterThreeUps, int belowMin)
        {
            Cursor();
            UpDownScreenButtons buttons = null;
            GenericMainInputInteractable up = null;
            GenericMainInputInteractable down = null;
            SpriteRenderer upSprite = null;
            EngineHost.Build(() =>
            {
                buttons = new GameObject("Buttons").AddComponent<UpDownScreenButtons>();
                up = Button("Up", buttons.transform);
                down = Button("Down", buttons.transform);
                Set(buttons, "upButton", up);
                Set(buttons, "downButton", down);
                Set(buttons, "upSprite", upSprite = up.gameObject.AddComponent<SpriteRenderer>());
                Set(buttons, "downSprite", down.gameObject.AddComponent<SpriteRenderer>());
                Set(buttons, "startValue", 2);
                Set(buttons, "minValue", 0);
                Set(buttons, "maxValue", 3);
                Set(buttons, "wrapValue", wrap);
                Set(buttons, "highlightedColor", Color.gray);
            });
            List<int> reported = new List<int>();
            buttons.ValueChanged += v => reported.Add(v);
            EngineHost.RunFrame();

            StartScene.Click(up.GetComponent<Collider2D>());
            // Right after a click the up sprite is expected to hold the highlighted colour, gray
            // here.
            Assert.Equal(Color.gray, upSprite.color);
            StartScene.Click(up.GetComponent<Collider2D>());
            Assert.Equal(afterTwoUps, buttons.Value);
            StartScene.Click(up.GetComponent<Collider2D>());
            Assert.Equal(afterThreeUps, buttons.Value);
            buttons.SetValue(0);
            StartScene.Click(down.GetComponent<Collider2D>());
            Assert.Equal(belowMin, buttons.Value);
            Assert.Equal(5, reported.Count);
            AssertNoEngineErrors();
        }

        private static GenericMainInputInteractable Button(string name, Transform parent)
        {
            GameObject obj = new GameObject(name);
            obj.transform.SetParent(parent);
            obj.AddComponent<BoxCollider2D>();
            return obj.AddComponent<GenericMainInputInteractable>();
        }

        [Fact]
        public void ASelectedPieceRisesAndCirclesThenGlidesBack()
        {
            // Reuses the start-screen setup and the first menu card's rest position.
            StartScene scene = StartScreenTests.Revisit();
            MenuCard card = scene.Cards[0];
            Vector2 start = card.StartPosition;

            StartScene.Click(card);
            EngineHost.RunSeconds(0.5f);
            Vector2 up = card.transform.localPosition;
            // Half a second after the click the card must sit 0.14 to 0.26 above its start. After
            // another 0.3 seconds it must have moved again, so it circles rather than holds.
            Assert.InRange(up.y - start.y, 0.14f, 0.26f);
            EngineHost.RunSeconds(0.3f);
            Assert.NotEqual(up, (Vector2)card.transform.localPosition);

            card.SetSelected(false);
            EngineHost.RunSeconds(0.5f);
            // After deselecting, the card must be back exactly at its start within half a second.
            Assert.Equal(start, (Vector2)card.transform.localPosition);
            AssertNoEngineErrors();
        }

        [Fact]
        public void CursorHoversClicksAltClicksAndDragsOffInteractables()
        {
            InteractionCursor2D cursor = Cursor();
            List<string> events = new List<string>();
            GenericMainInputInteractable target = null;
            EngineHost.Build(() =>
            {
                target = Button("Target", null);
                target.SetCursorType(CursorType.Pickup);
            });
            target.CursorEntered += i => events.Add("enter");
            target.CursorSelectStarted += i => events.Add("down");
            target.CursorSelectEnded += i => events.Add("up");
            target.CursorExited += i => events.Add("exit");

            StartScene.Click(target);
            // A full click reports enter, press and release in that order, and the cursor takes
            // the Pickup type set on the target.
            Assert.Equal(new[] { "enter", "down", "up" }, events);
            Assert.Equal(CursorType.Pickup, cursor.MainCursorType);

            // The button is held on the target, then the pointer hit is cleared to simulate
            // dragging off. The press adds "down" and leaving adds "exit". Releasing away from the
            // target adds no "up", and the cursor falls back to Default.
            Input.SetKey(KeyCode.Mouse0, true);
            EngineHost.RunFrame();
            Physics2D.PointerHit2D = null;
            EngineHost.RunFrame();
            Input.SetKey(KeyCode.Mouse0, false);
            EngineHost.RunFrame();
            Assert.Equal(new[] { "enter", "down", "up", "down", "exit" }, events);
            Assert.Equal(CursorType.Default, cursor.MainCursorType);

            // With interaction disabled, a click must add no events, so the count stays at five.
            cursor.InteractionDisabled = true;
            StartScene.Click(target);
            Assert.Equal(5, events.Count);
            AssertNoEngineErrors();
        }

        [Fact]
        public void AltClickOnAnAlternateInteractableTeachesAltInput()
        {
            InteractionCursor2D cursor = Cursor();
            GenericAltInputInteractable target = null;
            EngineHost.Build(() =>
            {
                GameObject obj = new GameObject("Alt");
                obj.AddComponent<BoxCollider2D>();
                target = obj.AddComponent<GenericAltInputInteractable>();
            });
            int altClicks = 0;
            target.AlternateSelectStarted += i => altClicks++;
            // Pointing at the alternate interactable for one frame is expected to show the
            // cursor's alt-input hint.
            Physics2D.PointerHit2D = target.GetComponent<Collider2D>();
            EngineHost.RunFrame();
            Assert.True(Get<SpriteRenderer>(cursor, "altInputHint").gameObject.activeSelf);

            // Two frames after a right-button tap, the test expects one alternate select, AltInput
            // learned and the hint hidden.
            Input.TapKey(KeyCode.Mouse1);
            EngineHost.RunFrames(2);

            Assert.Equal(1, altClicks);
            Assert.True(ProgressionData.LearnedMechanic(MechanicsConcept.AltInput));
            Assert.False(Get<SpriteRenderer>(cursor, "altInputHint").gameObject.activeSelf);
            AssertNoEngineErrors();
        }

        [Theory]
        [InlineData(true, true)]
        [InlineData(false, false)]
        public void BackquoteShowsTheSystemCursorOnlyWithDebugKeys(bool debugKeys, bool shown)
        {
            Cursor();
            // Backquote is held for two frames. The system cursor must show only when
            // DEBUG_KEYS_ENABLED is set, and in both rows it must hide again after release.
            ScriptDefines.DEBUG_KEYS_ENABLED = debugKeys;
            Input.SetKey(KeyCode.BackQuote, true);
            EngineHost.RunFrames(2);
            Assert.Equal(shown, UnityEngine.Cursor.visible);
            Input.SetKey(KeyCode.BackQuote, false);
            EngineHost.RunFrames(2);
            Assert.False(UnityEngine.Cursor.visible);
            AssertNoEngineErrors();
        }
    }
}
