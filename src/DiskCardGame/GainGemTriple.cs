/*
 * Adds green, orange and blue gems through ResourcesManager when a player-side card resolves, and
 * takes the same three away when it dies. Opponent cards trigger neither step. It handles the
 * three gems itself rather than through the single Gem value of GainGem.
 */
using System.Collections;

namespace DiskCardGame
{
    /// <summary>
    /// Gives the player one gem of each colour while the card is on the player's side of the
    /// board.
    /// </summary>
    public class GainGemTriple : AbilityBehaviour
    {
        public override Ability Ability => Ability.GainGemTriple;

        public override bool RespondsToResolveOnBoard()
        {
            return !base.Card.OpponentCard;
        }

        public override IEnumerator OnResolveOnBoard()
        {
            // The trigger sequence plays before any gem is added, and the ability is learned only
            // after all three are in.
            yield return PreSuccessfulTriggerSequence();
            yield return Singleton<ResourcesManager>.Instance.AddGem(GemType.Green);
            yield return Singleton<ResourcesManager>.Instance.AddGem(GemType.Orange);
            yield return Singleton<ResourcesManager>.Instance.AddGem(GemType.Blue);
            yield return LearnAbility(0.25f);
        }

        public override bool RespondsToDie(bool wasSacrifice, PlayableCard killer)
        {
            return !base.Card.OpponentCard;
        }

        public override IEnumerator OnDie(bool wasSacrifice, PlayableCard killer)
        {
            // Removes the gems in the order they were added, so a player card that resolved and
            // then dies leaves the gem count where it started.
            yield return Singleton<ResourcesManager>.Instance.LoseGem(GemType.Green);
            yield return Singleton<ResourcesManager>.Instance.LoseGem(GemType.Orange);
            yield return Singleton<ResourcesManager>.Instance.LoseGem(GemType.Blue);
        }
    }
}
