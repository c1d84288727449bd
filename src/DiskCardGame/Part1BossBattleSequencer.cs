/*
 * Part 1 bosses fade loop source 1 up to full over 0.5 seconds at opponent upkeep, then down to
 * 0.25 over 4 seconds at player upkeep.
 */
using System.Collections;

namespace DiskCardGame
{
    public abstract class Part1BossBattleSequencer : BossBattleSequencer
    {
        public override IEnumerator OpponentUpkeep()
        {
            AudioController.Instance.SetLoopVolume(1f, 0.5f, 1);
            yield break;
        }

        public override IEnumerator PlayerUpkeep()
        {
            AudioController.Instance.SetLoopVolume(0.25f, 4f, 1);
            yield break;
        }
    }
}
