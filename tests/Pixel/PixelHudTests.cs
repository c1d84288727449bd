using System.Collections;
using DiskCardGame;
using GBC;
using UnityEngine;
using Xunit;

namespace Tests.Pixel
{
    /// <summary>
    /// Resource counters, the scales, the combat bell and the hammer.
    /// </summary>
    public class PixelHudTests : EngineTest
    {
        /// <summary>
        /// An encounter that starts with the named card already in the player's first slot.
        /// </summary>
        private static EncounterData PlayerCard(string card)
        {
            EncounterData encounter = new EncounterData();
            EncounterData.StartCondition start = new EncounterData.StartCondition();
            start.cardsInPlayerSlots[0] = CardLoader.GetCardByName(card);
            encounter.startConditions.Add(start);
            return encounter;
        }

        [Fact]
        public void FemurDropsThreeBonesOnceTheBoneIsFound()
        {
            StoryEventsData.SetEventCompleted(StoryEvent.GBCBoneFound);
            PixelBattle battle = PixelBattle.Start("Stoat", new EncounterData());
            // Finding the bone makes the player start the battle with three bones.
            battle.RunUntil(() => battle.Scene.Resources.PlayerBones == 3);
            // A few frames more so the bone counter catches up with the value.
            EngineHost.RunFrames(10);

            PixelNumeral count = EngineTestAccess.Get<PixelNumeral>(battle.Scene.Resources, "boneCount");
            SpriteRenderer[] digits = EngineTestAccess.Get<SpriteRenderer[]>(count, "digitRenderers");
            // The leading digit is drawn from firstDigitSprites, indexed by the digit itself.
            Assert.Equal(EngineTestAccess.Get<Sprite[]>(count, "firstDigitSprites")[3], digits[0].sprite);
            AssertNoEngineErrors();
        }

        [Fact]
        public void EnergyCellFillsEachTurnAndGemsLightUp()
        {
            // The Emerald Mox in the first slot supplies the green gem.
            PixelBattle battle = PixelBattle.Start("Stoat", PlayerCard("MoxEmerald"));
            battle.RunUntil(() => battle.Scene.Resources.HasGem(GemType.Green));
            EngineHost.RunFrames(5);

            var energy = EngineTestAccess.Get<System.Collections.Generic.List<SpriteRenderer>>(battle.Scene.Resources, "energyRenderers");
            Sprite full = EngineTestAccess.Get<Sprite>(battle.Scene.Resources, "fullEnergySprite");
            // On turn one only the first energy cell is full.
            Assert.Equal(full, energy[0].sprite);
            Assert.NotEqual(full, energy[1].sprite);
            var gems = EngineTestAccess.Get<System.Collections.Generic.List<SpriteRenderer>>(battle.Scene.Resources, "gemRenderers");
            // Gem renderers and activated gem sprites are both indexed by the GemType value.
            Assert.Equal(EngineTestAccess.Get<System.Collections.Generic.List<Sprite>>(battle.Scene.Resources, "activatedGemSprites")[(int)GemType.Green], gems[(int)GemType.Green].sprite);
            AssertNoEngineErrors();
        }

        /// <summary>
        /// Values over 999 show 999, zero shows one digit, and a negative value shows its magnitude
        /// with the minus sign lit. Renderers past the value's length are turned off; the first
        /// digit uses firstDigitSprites, the rest nthDigitSprites.
        /// </summary>
        [Theory]
        [InlineData(1500, new[] { 9, 9, 9 }, false)]
        [InlineData(0, new[] { 0 }, false)]
        [InlineData(-42, new[] { 4, 2 }, true)]
        public void NumeralShowsDigitsCappedAt999(int value, int[] digits, bool negative)
        {
            PixelNumeral numeral = Make<PixelNumeral>("Numeral", x => SceneWiring.Wire(x));

            numeral.DisplayValue(value);

            SpriteRenderer[] renderers = Get<SpriteRenderer[]>(numeral, "digitRenderers");
            for (int i = 0; i < renderers.Length; i++)
            {
                Assert.Equal(i < digits.Length, renderers[i].enabled);
                if (i < digits.Length)
                {
                    Sprite[] set = Get<Sprite[]>(numeral, i == 0 ? "firstDigitSprites" : "nthDigitSprites");
                    Assert.Equal(set[digits[i]], renderers[i].sprite);
                }
            }
            Assert.Equal(negative, Get<SpriteRenderer>(numeral, "negativeRenderer").enabled);
        }

        /// <summary>
        /// Each weight tilts 4 degrees and the tilt stops at 5 weights: 3 damage gives -12, and 7
        /// gives -20 rather than -28. Damage to the player tips the other way, so 2 gives +8.
        /// </summary>
        [Theory]
        [InlineData(3, false, -12f)]
        [InlineData(7, false, -20f)]
        [InlineData(2, true, 8f)]
        public void ScalesTakeOneWeightPerDamageAndTilt4DegreesUpTo5(int damage, bool toPlayer, float tilt)
        {
            PixelBattle battle = PixelBattle.Start("Stoat", new EncounterData());

            CustomCoroutine.Instance.StartCoroutine(battle.Scene.Life.ShowDamageSequence(damage, damage, toPlayer));
            battle.RunUntil(() => (toPlayer ? battle.Scene.Life.PlayerDamage : battle.Scene.Life.OpponentDamage) == damage);

            float z = Get<Transform>(battle.Scene.Scales, "rotator").eulerAngles.z;
            // eulerAngles.z comes back between 0 and 360, so a reading of 348 is taken as -12.
            Assert.Equal(tilt, z > 180f ? z - 360f : z, 3);
            SpriteRenderer weights = Get<SpriteRenderer>(battle.Scene.Scales, toPlayer ? "playerWeightCount" : "opponentWeightCount");
            // The weight counter shows the full damage even where the tilt has stopped.
            Assert.Equal(PixelResourcesManager.GetNumberSprite(damage), weights.sprite);
            AssertNoEngineErrors();
        }

        [Fact]
        public void BellShowsPressedForAFifthOfASecondAndEndsTheTurn()
        {
            PixelBattle battle = PixelBattle.Start("Stoat", new EncounterData());
            SpriteRenderer bell = Get<SpriteRenderer>(battle.Scene.Bell, "buttonRenderer");

            battle.Click(battle.Scene.Bell);
            Assert.Equal(Get<Sprite>(battle.Scene.Bell, "pressedSprite"), bell.sprite);
            EngineHost.RunSeconds(0.2f);
            // After the pressed frame the bell stays non-interactable while the turn plays out.
            Assert.Equal(Get<Sprite>(battle.Scene.Bell, "nonInteractableSprite"), bell.sprite);
            battle.RunUntil(() => battle.Scene.Turns.TurnNumber == 2);
            AssertNoEngineErrors();
        }

        [Fact]
        public void HammerKillsTheChosenCard()
        {
            PixelBattle battle = PixelBattle.Start("Stoat", PlayerCard("Stump"));
            PlayableCard stump = battle.Scene.PlayerSlots[0].Card;

            battle.Click(Get<GenericUIButton>(battle.Scene.Hammer, "button"));
            Assert.True(battle.Scene.Hammer.Active);
            battle.Click(battle.Scene.PlayerSlots[0]);
            battle.RunUntil(() => !battle.Scene.Hammer.Active);

            // The struck card may already be destroyed, which Unity reports as null, or it may
            // still be present but dead.
            Assert.True(stump == null || stump.Dead);
            Assert.Null(battle.Scene.PlayerSlots[0].Card);
            AssertNoEngineErrors();
        }

        /// <summary>
        /// Select on the bell while the hammer is out neither rings it nor strikes: it puts the
        /// hammer away.
        /// </summary>
        [Theory]
        [InlineData(KeyCode.Escape, "none")]
        [InlineData(KeyCode.Mouse0, "emptySlot")]
        [InlineData(KeyCode.Mouse0, "bell")]
        public void HammerIsPutAwayByMenuOrSelectOffAValidSlot(KeyCode key, string target)
        {
            // Escape puts the hammer away wherever the pointer is; a click over an empty slot or
            // the bell does too, since neither is a target for it.
            PixelBattle battle = PixelBattle.Start("Stoat", PlayerCard("Stump"));
            battle.Click(Get<GenericUIButton>(battle.Scene.Hammer, "button"));

            Component over = target == "bell" ? battle.Scene.Bell : target == "emptySlot" ? battle.Scene.PlayerSlots[1] : null;
            // Sets what the pointer is over; null means nothing.
            Physics2D.PointerHit2D = over != null ? over.GetComponent<Collider2D>() : null;
            // One frame so the hover is seen before the key goes down.
            EngineHost.RunFrame();
            Input.TapKey(key);
            battle.RunUntil(() => !battle.Scene.Hammer.Active);

            // The Stump keeps its 3 health, and the turn neither advances nor leaves the main
            // phase, so nothing was struck and the bell did not ring.
            Assert.Equal(3, battle.Scene.PlayerSlots[0].Card.Health);
            Assert.Equal(1, battle.Scene.Turns.TurnNumber);
            Assert.Equal(TurnManager.PlayerTurnPhase.Main, battle.Scene.Turns.PlayerPhase);
            AssertNoEngineErrors();
        }
    }
}
