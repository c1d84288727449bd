/*
 * Answers boon checks and runs boon effects at the start of combat, but only while the save file
 * reports part 1; otherwise checks return false and animations do nothing. ActivatePreCombatBoons
 * handles the boons in a fixed order: goat, trees, minor bones, then bones. Each effect first
 * plays PlayBoonAnimation. Every board and resource call is yielded, so each effect finishes
 * before the next one starts.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace DiskCardGame
{
    public class BoonsHandler : Singleton<BoonsHandler>
    {
        private bool BoonsEnabled
        {
            get { return SaveManager.SaveFile.IsPart1; }
        }

        public bool HasBoonOfType(BoonData.Type boonType)
        {
            // Short-circuits, so the deck is not consulted while boons are disabled.
            return BoonsEnabled && RunState.Run.playerDeck.HasBoonOfType(boonType);
        }

        public IEnumerator PlayBoonAnimation(BoonData.Type boonType)
        {
            if (BoonsEnabled)
            {
                // Plays the one-shot trigger animation and shows a card built for this boon on the
                // animated puppet.
                GameObject puppet = Singleton<FirstPersonController>.Instance.AnimController.PlayOneShotAnimation("BoonCardTriggerAnimation");
                puppet.GetComponentInChildren<SelectableCard>().SetInfo(BoonsUtil.CreateCardForBoon(boonType));

                yield return new WaitForSeconds(0.75f);
            }
        }

        public IEnumerator ActivatePreCombatBoons()
        {
            if (HasBoonOfType(BoonData.Type.StartingGoat))
            {
                yield return PlayBoonAnimation(BoonData.Type.StartingGoat);

                // Collects only empty player slots and puts the goat in one of them at random. If
                // no slot is empty, the animation still plays but no goat is created.
                var slots = BoardManager.Instance.PlayerSlotsCopy.FindAll(x => x.Card == null);
                if (slots.Count > 0)
                {
                    CardSlot slot = slots[UnityEngine.Random.Range(0, slots.Count)];
                    yield return BoardManager.Instance.CreateCardInSlot(CardLoader.GetCardByName("Goat"), slot, 0.25f, true);
                    yield return new WaitForSeconds(0.1f);
                }

                yield return new WaitForSeconds(0.5f);
            }

            if (HasBoonOfType(BoonData.Type.StartingTrees))
            {
                yield return PlayBoonAnimation(BoonData.Type.StartingTrees);

                // Fills every player slot that is empty when it is checked. Because the goat is
                // placed first, its slot is skipped.
                for (int i = 0; i < BoardManager.Instance.PlayerSlotsCopy.Count; i++)
                {
                    var slot = BoardManager.Instance.PlayerSlotsCopy[i];
                    if (slot.Card == null)
                    {
                        yield return BoardManager.Instance.CreateCardInSlot(CardLoader.GetCardByName("Tree"), slot, 0.25f, true);
                        yield return new WaitForSeconds(0.1f);
                    }
                }

                yield return new WaitForSeconds(0.5f);
            }

            if (BoonsEnabled)
            {
                // The count is recomputed on each pass. Each MinorStartingBones boon in the deck
                // gives one bone with its own animation, so two such boons give 2 bones.
                for (int i = 0; i < RunState.Run.playerDeck.Boons.FindAll(x => x.type == BoonData.Type.MinorStartingBones).Count; i++)
                {
                    yield return PlayBoonAnimation(BoonData.Type.MinorStartingBones);
                    yield return ResourcesManager.Instance.AddBones(1);
                    yield return new WaitForSeconds(0.4f);
                }
            }

            if (HasBoonOfType(BoonData.Type.StartingBones))
            {
                yield return PlayBoonAnimation(BoonData.Type.StartingBones);

                // Adds 8 bones once, however many StartingBones boons the deck holds.
                yield return ResourcesManager.Instance.AddBones(8);
                yield return new WaitForSeconds(0.25f);
            }
        }
    }
}
