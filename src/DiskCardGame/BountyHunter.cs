using System.Collections;

namespace DiskCardGame
{
    /// <summary>
    /// On a bounty hunter card: introduces the hunter when it is queued and records the hunter
    /// as killed when it dies. The hunter's saved info sits on one of the card's mods.
    /// </summary>
    public class BountyHunter : SpecialCardBehaviour
    {
        private BountyHunterInfo HunterInfo
        {
            get
            {
                return base.PlayableCard.Info.Mods.Find((CardModificationInfo x) => x.bountyHunterInfo != null).bountyHunterInfo;
            }
        }

        public IEnumerator IntroductionSequence()
        {
            yield return Singleton<TextDisplayer>.Instance.PlayDialogueEvent(HunterInfo.GetIntroDialogueId(), TextDisplayer.MessageAdvanceMode.Input);
        }

        public override bool RespondsToDie(bool wasSacrifice, PlayableCard killer)
        {
            return true;
        }

        public override IEnumerator OnDie(bool wasSacrifice, PlayableCard killer)
        {
            BountyHunterInfo hunterInfo = HunterInfo;
            hunterInfo.status = BountyHunterInfo.Status.Killed;
            yield return Singleton<TextDisplayer>.Instance.PlayDialogueEvent(hunterInfo.GetKilledDialogueId(), TextDisplayer.MessageAdvanceMode.Input);
        }
    }
}
