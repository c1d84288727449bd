using System.Collections;

namespace DiskCardGame
{
    /// <summary>
    /// Base for the abilities that give the player a gem while the card is on the player's side
    /// of the board. ResourcesManager also reads Gem when it rebuilds the gems from the board.
    /// </summary>
    public abstract class GainGem : AbilityBehaviour
    {
        public abstract GemType Gem { get; }

        public override bool RespondsToResolveOnBoard()
        {
            return !base.Card.OpponentCard;
        }

        public override IEnumerator OnResolveOnBoard()
        {
            yield return PreSuccessfulTriggerSequence();
            yield return Singleton<ResourcesManager>.Instance.AddGem(Gem);
            yield return LearnAbility(0.25f);
        }

        public override bool RespondsToDie(bool wasSacrifice, PlayableCard killer)
        {
            return !base.Card.OpponentCard;
        }

        public override IEnumerator OnDie(bool wasSacrifice, PlayableCard killer)
        {
            yield return Singleton<ResourcesManager>.Instance.LoseGem(Gem);
        }
    }
}
